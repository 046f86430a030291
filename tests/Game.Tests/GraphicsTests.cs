/*
 * Tests the graphics helpers and components against a fresh engine each time, since the
 * constructor resets the host before every test. Pixel buffers are built, cropped, flood filled
 * and resampled in memory. Meshes are compared through Faces, which reduces a mesh to a sorted
 * list of triangles so that vertex order does not matter. Quad builds the textured parts that the
 * baking, masking and mesh-tool tests work on. Other tests drive components by activating them,
 * running frames and setting simulated keys, mouse and screen size.
 */
using System.IO;
using System.Linq;
using Beldero.Utils;
using UnityEngine;
using Xunit;
using static Host;

/// <summary>The maker's graphics helpers (Beldero.Utils): pixmap resampling, crop and flood fill; the world-space rounded rectangle and the brand's dialog style; packed meshes.</summary>
public class GraphicsTests
{
    public GraphicsTests()
    {
        // xUnit builds a new instance for every test, so this runs before each one. Each test then
        // starts with an empty scene, no message listeners and the game's resource folder.
        Reset();
    }

    /// <summary>A w x h pixmap, left half red and right half blue, inside a transparent border of one pixel.</summary>
    private static Pixmap<Color32> Picture(int w, int h)
    {
        // Pixels are stored row by row, so (x, y) sits at index x + y * w; a new pixmap's pixels
        // are default Color32, all zero, which is the transparent border.
        var pixmap = new Pixmap<Color32>(w, h);
        // Starting at 1 and stopping before w - 1 and h - 1 leaves the one-pixel border untouched;
        // for w = 10 the red columns are x = 1..4 (x < 5) and the blue ones x = 5..8.
        for (var y = 1; y < h - 1; y++)
            for (var x = 1; x < w - 1; x++)
                pixmap.pixels[x + y * w] = x < w / 2 ? new Color32(255, 0, 0, 255) : new Color32(0, 0, 255, 255);
        return pixmap;
    }

    [Fact]
    public void PixmapIsCroppedFloodFilledAndResampled()
    {
        // Cropping the transparent border takes 10x6 down to the 8x4 coloured block.
        var cropped = Picture(10, 6).Crop();
        Assert.Equal((8, 4), (cropped.w, cropped.h));

        // The fill starts at the cropped top-left red pixel and must stop at the colour change:
        // the 4 red columns by 4 rows turn green (16 pixels), and the 16 blue pixels stay blue.
        cropped.FloodFill(0, 0, new Color32(0, 255, 0, 255));
        Assert.Equal(16, cropped.pixels.Count(p => p.g == 255));
        Assert.Equal(16, cropped.pixels.Count(p => p.b == 255));

        // Halving 8x4 gives 4x2; index 0 comes from the green half and index 3 (x = 3, y = 0) from
        // the blue half, and the loose thresholds allow for blending at the edge.
        var half = cropped.Resampled(4, 2);
        Assert.Equal((4, 2), (half.w, half.h));
        Assert.True(half.pixels[0].g > 200 && half.pixels[0].b < 50);
        Assert.True(half.pixels[3].b > 200 && half.pixels[3].g < 50);
        // The alpha stays near opaque because the transparent border was cropped away before
        // resampling.
        Assert.All(half.pixels, p => Assert.InRange(p.a, 250, 255));

        // With the third argument true, the asked 6x100 comes back as 6x3: the source's 2:1 ratio
        // (8x4) is kept within the asked box.
        var same = cropped.Resampled(6, 100, true);
        Assert.Equal((6, 3), (same.w, same.h));
        // Resampling to the same size must still give a new pixel array, with content equal to the
        // source's.
        var copy = cropped.Resampled(8, 4);
        Assert.NotSame(cropped.pixels, copy.pixels);
        Assert.Equal(cropped.pixels, copy.pixels);
    }

    [Fact]
    public void RoundRectMeshBuildsItsQuadColliderAndMaterialAndItsDialogTakesTheBrandsStyle()
    {
        // The dialog stays inactive while it is assembled, so its components first run at the
        // SetActive(true) below with every child and field already in place.
        var dialog = new GameObject("Dialog");
        dialog.SetActive(false);
        var body = new GameObject("body");
        body.transform.SetParent(dialog.transform);
        var shape = body.AddComponent<RoundRectMesh>();
        shape.size = new Vector2(100, 50);
        shape.color = Color.yellow;
        // The border size of 2 is the amount the collider check below adds on each side of the
        // size.
        shape.roundRect = new RoundRect { borderRadius = 10, borderSize = 2 };
        new GameObject("closeButton").transform.SetParent(dialog.transform);
        var stroke = new GameObject("bodyStroke");
        // The stroke starts off, and the assertion at the end expects the style switcher to leave
        // it off.
        stroke.SetActive(false);
        stroke.transform.SetParent(dialog.transform);
        var additional = new GameObject("Additional").transform;
        // Four inactive extras under one holder; the switcher is expected to turn on exactly one
        // of them, by position.
        for (var i = 0; i < 4; i++)
        {
            var extra = new GameObject("Extra" + i);
            extra.SetActive(false);
            extra.transform.SetParent(additional);
        }
        dialog.AddComponent<UniversalBrandStyleSwitcher>().Additional = additional;
        dialog.SetActive(true);

        Assert.All(body.GetComponent<MeshFilter>().sharedMesh.colors, c => Assert.Equal(Color.yellow, c));
        var material = body.GetComponent<MeshRenderer>().sharedMaterial;
        Assert.Same(shape.materialForRendering, material);
        var collider = body.GetComponent<BoxCollider2D>();
        // The collider's size plus twice its edge radius must equal the shape's size plus twice
        // the border on each axis: 100x50 becomes 104x54, so an edge radius of 10 would mean a
        // collider of 84x34.
        Assert.Equal(material.GetFloat("_BorderRadius"), collider.edgeRadius);
        // The collider is the shape with its border, less the corners' radius, which its edge radius adds back.
        Assert.Equal(shape.size + Vector2.one * 2 * 2, collider.size + Vector2.one * 2 * collider.edgeRadius);

        // The shipped settings name the MAGE brand: its dialogs show the fourth extra and keep the body's stroke off.
        EngineHost.RunFrame();
        // Enumerating a Transform yields its children in sibling order, so the array lines up with
        // Extra0..Extra3.
        Assert.Equal(new[] { false, false, false, true }, additional.Cast<Transform>().Select(t => t.gameObject.activeSelf));
        Assert.False(stroke.activeSelf);
    }

    /// <summary>Each triangle as its corners' positions from the lowest corner on, keeping the winding, sorted: the shape whatever the vertex order.</summary>
    private static string[] Faces(Vector3[] v, int[] t)
    {
        // Triangle f uses indices 3f, 3f + 1 and 3f + 2 of the index list.
        return Enumerable.Range(0, t.Length / 3).Select(f =>
        {
            // Adding 0f turns -0 into +0, so a mirrored coordinate of zero prints the same as an
            // unmirrored one.
            var c = new[] { v[t[3 * f]], v[t[3 * f + 1]], v[t[3 * f + 2]] }.Select(p => $"({p.x + 0f},{p.y + 0f})").ToArray();
            // Rotating to the ordinal-smallest corner keeps the cyclic order, and so the winding:
            // "(3,0)","(0,0)","(0,3)" has its minimum at 1 and becomes "(0,0)(0,3)(3,0)".
            var s = System.Array.IndexOf(c, c.Min(System.StringComparer.Ordinal));
            return c[s] + c[(s + 1) % 3] + c[(s + 2) % 3];
        }).OrderBy(f => f, System.StringComparer.Ordinal).ToArray();
    }

    [Fact]
    public void PackedMeshIsDecodedSharedMirroredAndBakedAndFreedWithItsLastUser()
    {
        // A 6x6 square of 3x3 vertices and 8 triangles, packed as one plain part: 3-bit x and y, then the triangles' walk.
        var grid = Enumerable.Range(0, 9).Select(i => new Vector3(i / 3 * 3, i % 3 * 3, 0)).ToArray();
        // Four quads of two triangles each; the first quad is vertices 0, 1, 4 and 0, 4, 3.
        var tris = new[] { 0, 1, 4, 0, 4, 3, 1, 2, 5, 1, 5, 4, 3, 4, 7, 3, 7, 6, 4, 5, 8, 4, 8, 7 };
        // The serializer gives back the vertices in the order it packs them and the bytes of the
        // triangle walk, which the packed asset below must carry.
        TriSerializer.TrisToBytes(grid, tris, out var vertices, out var walk);
        TextAsset Pack(bool oneBone)
        {
            var packed = new MemoryStream();
            var bits = new BitWriter(packed);
            // The header (no uv, 9 vertices, 1 part; with one bone its flag, the bone count and a bind pose of 6 floats), then the part's depth,
            // vertices, x and y minimum in eighths, and bits per x and y.
            bits.Write(oneBone ? 64 : 0, 8);
            // The bone count of 1 is followed by six zero 32-bit values for the bind pose.
            if (oneBone) { bits.Write(1, 8); for (int f = 0; f < 6; f++) bits.Write(0, 32); }
            // Each pair is (value, bit width); a width of 3 for x and y holds 0 to 7, enough for
            // grid coordinates of 0, 3 and 6.
            foreach (var (value, width) in new[] { (9, 16), (1, 16), (0, 8), (9, 16), (0, 16), (0, 16), (3, 8), (3, 8) }) bits.Write(value, width);
            foreach (var v in vertices) bits.Write((int)v.x, 3);
            // Flushing after the nine 3-bit x values (27 bits) ends the x block before the y block
            // is written.
            bits.Flush();
            foreach (var v in vertices) bits.Write((int)v.y, 3);
            bits.Flush();
            // One bone: no extra bone on any vertex (2 bits each, 3 bytes), then each vertex's bone index in 1 bit (2 bytes).
            if (oneBone) { bits.Write(0, 24); bits.Write(0, 16); }
            // The triangle walk is appended as plain bytes after the bit-packed vertex data.
            packed.Write(walk);
            return new TextAsset(packed.ToArray()) { name = oneBone ? "Bone" : "Leaf" };
        }
        var link = Pack(false);
        BytesLinkContainer Leaf(bool mirror, bool render, TextAsset asset = null)
        {
            // The object stays inactive until its link, mirror and render fields are set, so the
            // container decodes once with the final settings.
            var go = new GameObject("Leaf");
            go.SetActive(false);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("BelderoUber/RGBA/Color"));
            var leaf = go.AddComponent<BytesLinkContainer>();
            (leaf.link, leaf.mirror, leaf.render) = (asset ?? link, mirror, render);
            go.SetActive(true);
            return leaf;
        }
        Mesh MeshOf(BytesLinkContainer leaf) => leaf.GetComponent<MeshFilter>().sharedMesh;

        BytesLinkContainer first = Leaf(false, false), second = Leaf(false, false), mirrored = Leaf(true, false);
        var mesh = MeshOf(first);
        Assert.Equal(Faces(grid, tris), Faces(mesh.vertices, mesh.triangles));
        // Two leaves with the same link and settings are expected to hold the very same mesh
        // instance.
        Assert.Same(mesh, MeshOf(second));
        var flipped = MeshOf(mirrored);
        // Mirroring negates x and so reverses the winding, and the expected triangles swap their
        // second and third corners: i - i % 3 + (3 - i % 3) % 3 maps offsets 0, 1, 2 to 0, 2, 1,
        // so 0, 1, 4 becomes 0, 4, 1.
        Assert.Equal(Faces(grid.Select(v => new Vector3(-v.x, v.y)).ToArray(), tris.Select((t, i) => tris[i - i % 3 + (3 - i % 3) % 3]).ToArray()),
            Faces(flipped.vertices, flipped.triangles));

        var boned = MeshOf(Leaf(false, false, Pack(true)));
        Assert.Equal(Faces(grid, tris), Faces(boned.vertices, boned.triangles));
        // With one bone, every one of the 9 vertices must come out bound to bone 0 at full weight.
        Assert.Equal(Enumerable.Repeat((0, 1f), 9), boned.boneWeights.Select(w => (w.boneIndex0, w.weight0)));

        BytesLinkContainer baked = Leaf(false, true), bakedMirror = Leaf(true, true);
        // Rendering bakes the 6x6 square into one quad of four corners, from (0,0) round to (6,0).
        Assert.Equal(new[] { new Vector3(0, 0), new Vector3(0, 6), new Vector3(6, 6), new Vector3(6, 0) }, MeshOf(baked).vertices);
        var material = baked.GetComponent<Renderer>().sharedMaterial;
        Assert.Equal((6, 6), (material.mainTexture.width, material.mainTexture.height));
        // The mirrored baked leaf shares the material and its texture, and only its mesh is
        // flipped, so corner (6,6) becomes (-6,6).
        Assert.Same(material, bakedMirror.GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(-6f, MeshOf(bakedMirror).vertices[2].x);

        // Destroying one user of each shared mesh and material must leave them alive for the
        // remaining users.
        Object.Destroy(first.gameObject);
        Object.Destroy(baked.gameObject);
        EngineHost.RunFrame();
        Assert.False(mesh == null);
        Assert.False(material == null);
        Object.Destroy(second.gameObject);
        Object.Destroy(bakedMirror.gameObject);
        EngineHost.RunFrames(2);
        // A destroyed engine object compares equal to null, so these checks show that the shared
        // mesh and material went with their last users.
        Assert.True(mesh == null);
        Assert.True(material == null);
    }

    /// <summary>A w x h quad around its origin with a textured material, under a parent if one is given.</summary>
    internal static GameObject Quad(string name, float w, float h, Transform parent = null)
    {
        var go = new GameObject(name);
        // Passing false keeps the local transform as given; with a null parent the quad stays at
        // the root.
        go.transform.SetParent(parent, false);
        // The corners go bottom-left, top-left, top-right, bottom-right around the origin, and the
        // triangles 0, 1, 2 and 0, 2, 3 run clockwise seen from the camera at negative z.
        var mesh = new Mesh { vertices = new[] { new Vector3(-w / 2, -h / 2), new Vector3(-w / 2, h / 2), new Vector3(w / 2, h / 2), new Vector3(w / 2, -h / 2) } };
        mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("BelderoUber/RGBA/TC/Default")) { mainTexture = new Texture2D(4, 4) };
        return go;
    }

    [Fact]
    public void HeadIsBakedIntoOneTexturedQuadWhereItStood()
    {
        // The head spans x -2..2 and the eye, 2 wide at local x 3, spans 2..4, so the baked quad
        // covers -2..4 by -1..1, 6x2.
        var head = Quad("GOLOVA", 4, 2);
        head.SetActive(false);
        head.transform.position = new Vector3(10, 5, 0);
        Quad("Eye", 2, 2, head.transform).transform.localPosition = new Vector3(3, 0, 0);
        // The baking component is added while the head is inactive, so it first runs with the eye
        // already attached.
        head.AddComponent<RZ_RenderTexture>();
        head.SetActive(true);
        EngineHost.RunFrame();

        Assert.Equal(new[] { new Vector3(-2, -1), new Vector3(-2, 1), new Vector3(4, 1), new Vector3(4, -1) }, head.GetComponent<MeshFilter>().sharedMesh.vertices);
        var texture = head.GetComponent<Renderer>().material.mainTexture;
        Assert.Equal((6, 2), (texture.width, texture.height));
        // After baking, the children are gone, the head stays where it stood, and no temporary
        // camera named for the bake is left.
        Assert.Equal(0, head.transform.childCount);
        Assert.Equal(new Vector3(10, 5, 0), head.transform.position);
        Assert.DoesNotContain(Object.FindObjectsOfType<Camera>(), c => c.name.StartsWith("rendCamFor"));
    }

    [Fact]
    public void AHeadOfPlainColouredPartsWithNoRendererOfItsOwnIsBakedWhereItStood()
    {
        var head = new GameObject("GOLOVA");
        head.SetActive(false);
        head.transform.position = new Vector3(10, 5, 0);
        // The eye uses the plain colour shader, and the head itself has no renderer, so the baked
        // texture covers only the 2x2 eye.
        Quad("Eye", 2, 2, head.transform).GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("BelderoUber/RGBA/Color"));
        head.AddComponent<RZ_RenderTexture>();
        head.SetActive(true);
        EngineHost.RunFrame();

        var texture = head.GetComponent<Renderer>().material.mainTexture;
        Assert.Equal((2, 2), (texture.width, texture.height));
        Assert.Equal(new Vector3(10, 5, 0), head.transform.position);
    }

    [Fact]
    public void KeySSavesANumberedScreenshotInThePicturesFolder()
    {
        var home = Directory.CreateTempSubdirectory().FullName;
        var pictures = Directory.CreateDirectory(Path.Combine(home, "Pictures")).FullName;
        // HOME and XDG_CONFIG_HOME are pointed at a temporary folder so the pictures folder is
        // found there, and both are restored in finally.
        var (oldHome, oldConfig) = (System.Environment.GetEnvironmentVariable("HOME"), System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"));
        System.Environment.SetEnvironmentVariable("HOME", home);
        System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        try
        {
            // 32x18 at a super size of 2 should give a 64-pixel-wide image.
            Screen.SetResolution(32, 18, false);
            new GameObject("Shooter").AddComponent<ScreenShot>().superSize = 2;
            // Down, up, down is two separate presses; the second file is expected under a numbered
            // name.
            foreach (var down in new[] { true, false, true })
            {
                Input.SetKey(KeyCode.S, down);
                EngineHost.RunFrame();
            }
            var png = File.ReadAllBytes(Path.Combine(pictures, "ScreenShot.png"));
            // In a PNG the width is the big-endian 32-bit value at byte 16, after the 8-byte
            // signature and the IHDR chunk's length and type.
            Assert.Equal(64, System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(new System.ReadOnlySpan<byte>(png, 16, 4)));
            Assert.True(File.Exists(Path.Combine(pictures, "ScreenShot1.png")));
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("HOME", oldHome);
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
        }
    }

    [Fact]
    public void EditorMenusMaskTheChildMaterialsReadAndColourAMeshAndRebuildItsMaterials()
    {
        var window = new GameObject("Window");
        var child = Quad("Picture", 2, 2, window.transform);
        var setter = window.AddComponent<MaskMatsSetter>();
        setter.MaskGO = Quad("Mask", 4, 2);
        // The mask quad is 4x2 at (1,1), so its bottom-left is (1 - 2, 1 - 1) = (-1, 0); the test
        // expects exactly that as _PosSize (-1, 0, 4, 2).
        setter.MaskGO.transform.position = new Vector3(1, 1, 0);
        setter.mask = new Texture2D(2, 2);
        setter.everyFrame = true;
        // Init is called directly rather than waiting for a start callback; with everyFrame set,
        // the frame after it applies the mask.
        setter.Init();
        EngineHost.RunFrame();
        var material = child.GetComponent<Renderer>().sharedMaterial;
        Assert.Equal("BelderoUber/RGBA/TC/Mask", material.shader.name);
        Assert.Same(setter.mask, material.GetTexture("_MaskTex"));
        Assert.Equal(new Vector4(-1, 0, 4, 2), material.GetVector("_PosSize"));

        var tools = child.AddComponent<RazborMesha>();
        foreach (var menu in new[] { "StartRazbor", "LineGradient" })
            typeof(RazborMesha).GetMethod(menu, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tools, null);
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, tools.tria);
        Assert.Equal(new Vector3(-1, 1), tools.vert[1]);
        // The gradient is expected to go red on the left vertices (x = -1, indices 0 and 1) and
        // blue on the right ones (indices 2 and 3).
        Assert.Equal(new[] { Color.red, Color.red, Color.blue, Color.blue }, child.GetComponent<MeshFilter>().sharedMesh.colors);

        // Rebuilt on their shaders, the materials keep their colour alone.
        var renderer = child.GetComponent<Renderer>();
        // Reading renderer.material gives the renderer its own material instance, which is the one
        // FixMaterials must rebuild.
        renderer.material = new Material(Shader.Find("Unlit/Color")) { color = Color.green };
        renderer.material.SetFloat("_Glossiness", 0.7f);
        tools.FixMaterials();
        Assert.Equal(Color.green, renderer.material.color);
        // After the rebuild the colour survives and other properties such as _Glossiness are back
        // at 0.
        Assert.Equal(0f, renderer.material.GetFloat("_Glossiness"));
    }

    [Fact]
    public void DraggedObjectFollowsThePointerUntilItIsReleased()
    {
        MainCamera();
        var toy = new GameObject("Toy");
        toy.AddComponent<BoxCollider>();
        toy.AddComponent<TestDrag>();
        // The host camera shows 10 world units over the screen's height, so one pixel is 10 /
        // Screen.height units.
        var pixel = 10f / Screen.height;
        // The press starts at the screen centre over the collider at the origin; the last move
        // comes after release and must not drag.
        foreach (var (x, held) in new[] { (0, true), (108, true), (216, true), (216, false), (324, false) })
        {
            Input.SetMouse(new Vector3(Screen.width / 2f + x, Screen.height / 2f), held);
            EngineHost.RunFrame();
        }
        // The toy follows the pointer to 216 pixels right of the centre and stays there, 216 *
        // pixel units along x.
        Assert.Equal(216 * pixel, toy.transform.position.x, 3);
        Assert.Equal(0f, toy.transform.position.y, 3);
    }
}
