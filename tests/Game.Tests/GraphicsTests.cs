using System.IO;
using System.Linq;
using Beldero.Utils;
using UnityEngine;
using Xunit;

/// <summary>The maker's graphics helpers (Beldero.Utils): pixmap resampling, crop and flood fill; the world-space rounded rectangle and the brand's dialog style; packed meshes.</summary>
public class GraphicsTests
{
    public GraphicsTests()
    {
        EngineHost.Reset();
    }

    /// <summary>A w x h pixmap, left half red and right half blue, inside a transparent border of one pixel.</summary>
    private static Pixmap<Color32> Picture(int w, int h)
    {
        var pixmap = new Pixmap<Color32>(w, h);
        for (var y = 1; y < h - 1; y++)
            for (var x = 1; x < w - 1; x++)
                pixmap.pixels[x + y * w] = x < w / 2 ? new Color32(255, 0, 0, 255) : new Color32(0, 0, 255, 255);
        return pixmap;
    }

    [Fact]
    public void PixmapIsCroppedFloodFilledAndResampled()
    {
        var cropped = Picture(10, 6).Crop();
        Assert.Equal((8, 4), (cropped.w, cropped.h));

        cropped.FloodFill(0, 0, new Color32(0, 255, 0, 255));
        Assert.Equal(16, cropped.pixels.Count(p => p.g == 255));
        Assert.Equal(16, cropped.pixels.Count(p => p.b == 255));

        var half = cropped.Resampled(4, 2);
        Assert.Equal((4, 2), (half.w, half.h));
        Assert.True(half.pixels[0].g > 200 && half.pixels[0].b < 50);
        Assert.True(half.pixels[3].b > 200 && half.pixels[3].g < 50);
        Assert.All(half.pixels, p => Assert.InRange(p.a, 250, 255));

        var same = cropped.Resampled(6, 100, true);
        Assert.Equal((6, 3), (same.w, same.h));
        var copy = cropped.Resampled(8, 4);
        Assert.NotSame(cropped.pixels, copy.pixels);
        Assert.Equal(cropped.pixels, copy.pixels);
    }

    [Fact]
    public void RoundRectMeshBuildsItsQuadColliderAndMaterialAndItsDialogTakesTheBrandsStyle()
    {
        Resources.root = AdToolkitTests.GameResources();
        var dialog = new GameObject("Dialog");
        dialog.SetActive(false);
        var body = new GameObject("body");
        body.transform.SetParent(dialog.transform);
        var shape = body.AddComponent<RoundRectMesh>();
        shape.size = new Vector2(100, 50);
        shape.color = Color.yellow;
        shape.roundRect = new RoundRect { borderRadius = 10, borderSize = 2 };
        new GameObject("closeButton").transform.SetParent(dialog.transform);
        var stroke = new GameObject("bodyStroke");
        stroke.SetActive(false);
        stroke.transform.SetParent(dialog.transform);
        var additional = new GameObject("Additional").transform;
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
        Assert.Equal(material.GetFloat("_BorderRadius"), collider.edgeRadius);
        Assert.Equal(new Vector2(104, 54), collider.size + Vector2.one * 2 * collider.edgeRadius);

        // The shipped settings name the MAGE brand: its dialogs show the fourth extra and keep the body's stroke off.
        EngineHost.RunFrame();
        Assert.Equal(new[] { false, false, false, true }, additional.Cast<Transform>().Select(t => t.gameObject.activeSelf));
        Assert.False(stroke.activeSelf);
    }

    /// <summary>Each triangle as its corners' positions from the lowest corner on, keeping the winding, sorted: the shape whatever the vertex order.</summary>
    private static string[] Faces(Vector3[] v, int[] t)
    {
        return Enumerable.Range(0, t.Length / 3).Select(f =>
        {
            var c = new[] { v[t[3 * f]], v[t[3 * f + 1]], v[t[3 * f + 2]] }.Select(p => $"({p.x + 0f},{p.y + 0f})").ToArray();
            var s = System.Array.IndexOf(c, c.Min(System.StringComparer.Ordinal));
            return c[s] + c[(s + 1) % 3] + c[(s + 2) % 3];
        }).OrderBy(f => f, System.StringComparer.Ordinal).ToArray();
    }

    [Fact]
    public void PackedMeshIsDecodedSharedMirroredAndBakedAndFreedWithItsLastUser()
    {
        // A 6x6 square of 3x3 vertices and 8 triangles, packed as one plain part: 3-bit x and y, then the triangles' walk.
        var grid = Enumerable.Range(0, 9).Select(i => new Vector3(i / 3 * 3, i % 3 * 3, 0)).ToArray();
        var tris = new[] { 0, 1, 4, 0, 4, 3, 1, 2, 5, 1, 5, 4, 3, 4, 7, 3, 7, 6, 4, 5, 8, 4, 8, 7 };
        TriSerializer.TrisToBytes(grid, tris, out var vertices, out var walk);
        var packed = new MemoryStream();
        var bits = new BitWriter(packed);
        foreach (var (value, width) in new[] { (0, 8), (9, 16), (1, 16), (0, 8), (9, 16), (0, 16), (0, 16), (3, 8), (3, 8) }) bits.Write(value, width);
        foreach (var v in vertices) bits.Write((int)v.x, 3);
        bits.Flush();
        foreach (var v in vertices) bits.Write((int)v.y, 3);
        bits.Flush();
        packed.Write(walk);
        var link = new TextAsset(packed.ToArray()) { name = "Leaf" };
        BytesLinkContainer Leaf(bool mirror, bool render)
        {
            var go = new GameObject("Leaf");
            go.SetActive(false);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("BelderoUber/RGBA/Color"));
            var leaf = go.AddComponent<BytesLinkContainer>();
            (leaf.link, leaf.mirror, leaf.render) = (link, mirror, render);
            go.SetActive(true);
            return leaf;
        }
        Mesh MeshOf(BytesLinkContainer leaf) => leaf.GetComponent<MeshFilter>().sharedMesh;

        BytesLinkContainer first = Leaf(false, false), second = Leaf(false, false), mirrored = Leaf(true, false);
        var mesh = MeshOf(first);
        Assert.Equal(Faces(grid, tris), Faces(mesh.vertices, mesh.triangles));
        Assert.Same(mesh, MeshOf(second));
        var flipped = MeshOf(mirrored);
        Assert.Equal(Faces(grid.Select(v => new Vector3(-v.x, v.y)).ToArray(), tris.Select((t, i) => tris[i - i % 3 + (3 - i % 3) % 3]).ToArray()),
            Faces(flipped.vertices, flipped.triangles));

        BytesLinkContainer baked = Leaf(false, true), bakedMirror = Leaf(true, true);
        Assert.Equal(new[] { new Vector3(0, 0), new Vector3(0, 6), new Vector3(6, 6), new Vector3(6, 0) }, MeshOf(baked).vertices);
        var material = baked.GetComponent<Renderer>().sharedMaterial;
        Assert.Equal((6, 6), (material.mainTexture.width, material.mainTexture.height));
        Assert.Same(material, bakedMirror.GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(-6f, MeshOf(bakedMirror).vertices[2].x);

        Object.Destroy(first.gameObject);
        Object.Destroy(baked.gameObject);
        EngineHost.RunFrame();
        Assert.False(mesh == null);
        Assert.False(material == null);
        Object.Destroy(second.gameObject);
        Object.Destroy(bakedMirror.gameObject);
        EngineHost.RunFrames(2);
        Assert.True(mesh == null);
        Assert.True(material == null);
    }
}
