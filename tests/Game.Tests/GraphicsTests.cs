using System.Linq;
using Beldero.Utils;
using UnityEngine;
using Xunit;

/// <summary>The maker's graphics helpers (Beldero.Utils): pixmap resampling, crop and flood fill; the world-space rounded rectangle.</summary>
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
    public void RoundRectMeshBuildsItsQuadColliderAndMaterial()
    {
        var panel = new GameObject("Panel");
        panel.SetActive(false);
        var shape = panel.AddComponent<RoundRectMesh>();
        shape.size = new Vector2(100, 50);
        shape.color = Color.yellow;
        shape.roundRect = new RoundRect { borderRadius = 10, borderSize = 2, gradientColor0 = Color.red };
        panel.SetActive(true);

        var mesh = panel.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(new[] { new Vector3(-52, -27), new Vector3(-52, 27), new Vector3(52, 27), new Vector3(52, -27) }, mesh.vertices);
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0 }, mesh.triangles);
        Assert.All(mesh.colors, c => Assert.Equal(Color.yellow, c));

        var material = panel.GetComponent<MeshRenderer>().sharedMaterial;
        Assert.Same(shape.materialForRendering, material);
        Assert.Equal(12f, material.GetFloat("_BorderRadius"));
        Assert.Equal(Color.red, material.GetColor("_GradientColor0"));
        Assert.Equal(Color.yellow, material.GetColor("_Color"));

        var collider = panel.GetComponent<BoxCollider2D>();
        Assert.Equal(new Vector2(80, 30), collider.size);
        Assert.Equal(12f, collider.edgeRadius);
    }
}
