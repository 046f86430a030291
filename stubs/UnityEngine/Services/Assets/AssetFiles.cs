// Stand-in only: how the engine stand-in makes an asset from a file (Resources) or a bundle entry, by its extension.
//   .asset.json (Resources) / .asset (bundles)  a ScriptableObject of the type asked for, its fields filled by JsonUtility.FromJsonOverwrite;
//                                                 asked for as a Mesh, a Mesh of the "_vertices" (and "_submeshes") it lists;
//   .txt .json .xml .bytes .csv .html .htm .yaml  a TextAsset (text and bytes);
//   .png .jpg .jpeg .tga .psd .bmp .gif           a blank Texture2D (or a Sprite over it) of the PNG's size, or of {"width":W,"height":H}, else 1x1;
//   .wav .ogg .mp3 .aif .aiff                     a silent AudioClip of the WAV's length, or of {"length":s,"frequency":Hz,"channels":n}, else 1 s;
//   .anim                                         an AnimationClip of {"length": s} (its curves are not kept), else 1 s;
//   .mat                                          a Material of the shader named in the file, or of {"shader": name, "_Color": {"r","g","b","a"}, ...}
//                                                 with those colour properties;
//   .prefab.json (Resources) / .prefab (bundles)  a prefab: the tree of GameObjects the file holds (format: PrefabFile).
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class AssetFiles
    {
        private static readonly string[] textKinds = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        private static readonly string[] imageKinds = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif" };
        private static readonly string[] audioKinds = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };

        /// <summary>The asset's name: the file name without its extension (".asset.json" and ".prefab.json" count as one).</summary>
        internal static string BaseName(string fileName)
        {
            fileName = Path.GetFileName(fileName);
            return fileName.EndsWith(".asset.json", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase)
                ? Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(fileName)) : Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>The asset a file gives as the type asked for, or null when it gives no such asset; load gives the asset at a path where the file lies.</summary>
        internal static Object Create(string fileName, byte[] data, Type type, Func<string, Type, Object> load)
        {
            var name = BaseName(fileName);
            var lower = fileName.ToLowerInvariant();
            var ext = Path.GetExtension(lower);
            if ((lower.EndsWith(".asset.json") || ext == ".asset") && type == typeof(Mesh)) return MeshAsset(name, data);
            if (lower.EndsWith(".asset.json") || ext == ".asset")
                return typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject) && !type.IsAbstract ? Settings(name, data, type) : null;
            if (lower.EndsWith(".prefab.json") || ext == ".prefab") return Accepts(type, typeof(GameObject)) || typeof(Component).IsAssignableFrom(type) ? Prefab(name, data, type, load) : null;
            if (textKinds.Contains(ext)) return Accepts(type, typeof(TextAsset)) ? new TextAsset(data) { name = name } : null;
            if (audioKinds.Contains(ext)) return Accepts(type, typeof(AudioClip)) ? Audio(name, data) : null;
            if (ext == ".anim") return Accepts(type, typeof(AnimationClip)) ? new AnimationClip { name = name, length = (float?)Descriptor(data)?["length"] ?? 1f } : null;
            if (ext == ".mat") return Accepts(type, typeof(Material)) ? Material(name, data) : null;
            if (!imageKinds.Contains(ext)) return null;
            if (type == typeof(Sprite))
            {
                var texture = Texture(name, data);
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return sprite;
            }
            return Accepts(type, typeof(Texture2D)) ? Texture(name, data) : null;
        }

        private static bool Accepts(Type asked, Type made) { return asked.IsAssignableFrom(made); }

        private static Object Settings(string name, byte[] data, Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            JsonUtility.FromJsonOverwrite(Text(data), asset);
            asset.name = name;
            ScriptableObject.Created(asset);
            return asset;
        }

        private static Mesh MeshAsset(string name, byte[] data)
        {
            var mesh = new Mesh { name = name };
            JsonUtility.FromJsonOverwrite(Text(data), mesh);
            mesh.RecalculateBounds();
            return mesh;
        }

        private static Object Prefab(string name, byte[] data, Type type, Func<string, Type, Object> load)
        {
            var prefab = PrefabFile.Read(name, Text(data), load);
            return type.IsAssignableFrom(typeof(GameObject)) ? prefab : (Object)prefab.GetComponent(type);
        }

        private static Material Material(string name, byte[] data)
        {
            var d = Descriptor(data);
            var material = new Material(Shader.Find(d == null ? Text(data).Trim() : (string)d["shader"])) { name = name };
            foreach (var p in d?.Properties().Where(p => p.Name != "shader") ?? Enumerable.Empty<JProperty>())
                material.SetColor(p.Name, JsonUtility.FromJson<Color>(p.Value.ToString()));
            return material;
        }

        internal static Texture2D Texture(string name, byte[] data)
        {
            int width = 1, height = 1;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = BigEndian(data, 16);
                height = BigEndian(data, 20);
            }
            else if (Descriptor(data) is JObject d)
            {
                width = (int?)d["width"] ?? width;
                height = (int?)d["height"] ?? height;
            }
            return new Texture2D(width, height) { name = name };
        }

        internal static AudioClip Audio(string name, byte[] data)
        {
            int channels = 1, frequency = 44100, samples = 44100;
            if (data.Length >= 12 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF" && Encoding.ASCII.GetString(data, 8, 4) == "WAVE")
            {
                int bits = 16, size = 0;
                for (var at = 12; at + 8 <= data.Length && BitConverter.ToInt32(data, at + 4) >= 0; at += 8 + BitConverter.ToInt32(data, at + 4))
                {
                    var chunk = Encoding.ASCII.GetString(data, at, 4);
                    if (chunk == "fmt " && at + 24 <= data.Length)
                    {
                        channels = BitConverter.ToInt16(data, at + 10);
                        frequency = BitConverter.ToInt32(data, at + 12);
                        bits = BitConverter.ToInt16(data, at + 22);
                    }
                    if (chunk == "data") { size = BitConverter.ToInt32(data, at + 4); break; }
                }
                samples = size / Math.Max(1, channels * bits / 8);
            }
            else if (Descriptor(data) is JObject d)
            {
                channels = (int?)d["channels"] ?? channels;
                frequency = (int?)d["frequency"] ?? frequency;
                samples = (int)Math.Round(((double?)d["length"] ?? 1.0) * frequency);
            }
            var clip = AudioClip.Create(name, samples, channels, frequency, false);
            clip.name = name;
            return clip;
        }

        private static JObject Descriptor(byte[] data)
        {
            var text = Text(data).Trim();
            if (!text.StartsWith("{")) return null;
            try { return JObject.Parse(text); }
            catch (Newtonsoft.Json.JsonException) { return null; }
        }

        private static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

        internal static string Text(byte[] data) { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text { get { return AssetFiles.Text(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return text; }
    }
}
