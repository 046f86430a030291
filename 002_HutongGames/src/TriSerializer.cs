/*
 * Packs an indexed triangle list into a compact bit stream and unpacks it back into 16-bit
 * indices. Writing walks the mesh with TriSpanner.Deconstruct and renumbers vertices in first-use
 * order. Per triangle it stores a 2-bit flag telling where the walk continues, and per new vertex
 * the difference from the previous id. Read parses the same header, expands flags and differences,
 * and hands them to TriSpanner.Reconstruct. Because ids are renumbered, vertex data must be
 * reordered with the map Write fills, as TrisToBytes does.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

public static class TriSerializer
{
    // Pack an indexed triangle list into bytes and reorder the
    // vertices to match. Only positions are remapped.
    public static void TrisToBytes(Vector3[] oldVert, int[] oldTriangle, out Vector3[] newVert, out byte[] newTrianglesBytes)
    {
        var stream = new MemoryStream();

        // There is one slot per source vertex. Write fills it with each vertex's new index, or -1
        // when no triangle uses that vertex.
        int[] id_remap = new int[oldVert.Length];
        int numVert = Write(stream, oldTriangle, id_remap);
        // Vertices move to their new slots so the packed ids index the returned array. Unused
        // vertices are dropped, and numVert is how many remain.
        newVert = Remap(oldVert, id_remap, numVert);
        newTrianglesBytes = stream.ToArray();
    }

    // Same as above, also remapping the bone weights.
    public static void TrisToBytes(Vector3[] oldVert, int[] oldTriangle, BoneWeight[] bw, out Vector3[] newVert, out byte[] newTrianglesBytes, out BoneWeight[] newBW)
    {
        var stream = new MemoryStream();

        int[] id_remap = new int[oldVert.Length];
        int numVert = Write(stream, oldTriangle, id_remap);
        newVert = Remap(oldVert, id_remap, numVert);
        newBW = Remap(bw, id_remap, numVert);
        newTrianglesBytes = stream.ToArray();
    }

    /// <summary>
    /// Returns the bits needed for count distinct values: the ceiling of log2(count), never below
    /// 1. For example, count 5 gives log2 5 ≈ 2.32, so 3 bits, and count 1 gives 0, which is raised
    /// to 1.
    /// </summary>
    static int RangeBits(int count)
    {
        return Mathf.Max(Mathf.CeilToInt(Mathf.Log(count, 2)), 1);
    }

    /// <summary>
    /// Scatters src into a new array of vr_count items: element i lands at id_remap[i], and entries
    /// marked -1 are skipped. A null map returns src itself.
    /// </summary>
    public static T[] Remap<T>(T[] src, int[] id_remap, int vr_count)
    {
        if (id_remap == null)
        {
            return src;
        }

        var ret = new T[vr_count];
        for (int i = 0; i < id_remap.Length; ++i)
        {
            int idx = id_remap[i];
            if (idx >= 0)
            {
                ret[idx] = src[i];
            }
        }
        return ret;
    }

    public static IEnumerable<int[]> GetSubmeshes(Mesh mesh)
    {
        for (int i = 0; i < mesh.subMeshCount; ++i)
        {
            yield return mesh.GetTriangles(i);
        }
    }

    public static void SetSubmeshes(Mesh mesh, List<int[]> submeshes)
    {
        // The count is set first so that every index i passed to SetIndices already exists on the
        // mesh.
        mesh.subMeshCount = submeshes.Count;
        for (int i = 0; i < submeshes.Count; ++i)
        {
            mesh.SetIndices(submeshes[i], MeshTopology.Triangles, i);
        }
    }

    public static int Write(Stream stream, int[] triangles, int[] id_remap = null)
    {
        var vq_all = new List<int>();
        var hq_all = new List<int>();
        var id_min = int.MaxValue;
        var id_max = int.MinValue;
        int vr_count = 0;

        // Previous vertex id and vertex counter for delta encoding
        int vr0 = 0;
        int n = 0;
        if (id_remap == null)
        {
            int maxId = -1;
            foreach (int t in triangles)
            {
                maxId = Math.Max(maxId, t);
            }
            id_remap = new int[maxId + 1];
        }
        for (int i = 0; i < id_remap.Length; ++i)
        {
            id_remap[i] = -1;
        }
        int offset = hq_all.Count;
        TriSpanner.Deconstruct(triangles, (vq, hq) =>
        {
            hq_all.AddRange(hq);

            for (int i = 0; i < vq.Count; ++i)
            {
                int id = id_remap[vq[i]];
                if (id < 0)
                {
                    id_remap[vq[i]] = id = vr_count++;
                }

                // Only the first three ids of the whole stream, across all walks, are left out,
                // because Read assumes them to be 0, 1 and 2. Every later id is stored as its
                // difference from the previous one. For example, ids 0,1,2,3,1,4 give the
                // differences 1,-2,3.
                if (n >= 3)
                {
                    int value = id-vr0;

                    if (id_min > value)
                    {
                        id_min = value;
                    }
                    if (id_max < value)
                    {
                        id_max = value;
                    }
                    vq_all.Add(value);
                }
                ++n;
                vr0 = id;
            }
        });
        int hq0_bits = RangeBits(hq_all.Count+1);
        // The width of each stored difference comes from the spread between the smallest and
        // largest difference. With differences 1,-2,3 the spread is 6 values, so the width is 3
        // bits.
        int vq0_bits = RangeBits(id_max - id_min + 1);

        // Differences are stored as value minus id_min, and the header keeps 1 - id_min as an
        // unsigned field, so id_min must not exceed 1.
        if (id_min > 1 & vq_all.Count > 0)
        {
            throw new NotSupportedException("id_min <= 1 assumption failed!");
        }

        //leading run of sequential ids is stored as a count only
        int max_pos = 0;
        // Counts how many leading differences are exactly 1, meaning consecutive ids. The first
        // other value ends the scan by pushing i past the end. For 1,1,-2,3 this gives max_pos 2.
        for (int i = 0; i < vq_all.Count; ++i)
        {
            if (vq_all[i] == 1)
                max_pos = i+1;
            else
            {
                i = vq_all.Count;
            }
        }

        // If every difference is 1, or there are none, bit 5 of the width byte tells Read that ids
        // simply count up and that no difference data follows.
        if (max_pos == vq_all.Count)
        {
            vq0_bits |= 32;
        }
        // write header
        var bits = new BitWriter(stream);
        // BitWriter emits bits low-first, and every header field is 8 or 16 bits wide. The header
        // therefore stays byte-aligned, and Read takes it byte by byte, low byte first.
        bits.Write(hq_all.Count, 16);
        bits.Write(vq_all.Count, 16);
        bits.Write(vq0_bits, 8);
        vq0_bits &= 31;
        if (vq0_bits < 9)
        {
            bits.Write(1 - id_min, 8);
        }else
        {
            bits.Write(1 - id_min, 16);
        }

        // max_pos is written only when a difference stream follows. Those first max_pos
        // differences are implied to be 1 and are not stored.
        if (max_pos != vq_all.Count)
        {
            bits.Write(max_pos, 16);
        }
        //write adjacency
        for (int i = 0; i < hq_all.Count; ++i)
        {
            bits.Write(hq_all[i], 2);
        }

        // Pads the flags to a whole byte so the difference stream starts on a byte boundary,
        // matching the separate byte counts Read computes.
        bits.Flush();
        if (vq_all.Count != max_pos)
        {
            for (int i = max_pos; i < vq_all.Count; ++i)
            {
                // Subtracting id_min makes every stored value non-negative. With id_min -2, a
                // difference of 3 is stored as 5.
                bits.Write(vq_all[i] - id_min, vq0_bits);
            }
        }
        bits.Flush();

        return vr_count;
    }
    
    /// <summary>
    /// Decodes one block written by Write, starting at bIndex, and advances bIndex past it, so
    /// several blocks can be read in sequence from one buffer.
    /// </summary>
    public static ushort[] Read(byte[] bytes, ref int bIndex)
    {
        //read header
        int num_hq = (ushort)((bytes[bIndex+1]<<8) | bytes[bIndex]);
        bIndex += 2;
        int num_tr = (ushort)((bytes[bIndex+1]<<8) | bytes[bIndex]);
        bIndex += 2;
        byte v_bits = bytes[bIndex++];
        int v_bit_depth = (v_bits & 31);
        int v_id_min;
        if (v_bit_depth < 9)
        {
            // Undoes the 1 - id_min offset, so a stored byte of 3 gives id_min -2.
            v_id_min = 1-bytes[bIndex++];
        }
        else
        {
            v_id_min = 1-(ushort)((bytes[bIndex+1]<<8) | bytes[bIndex]);
            bIndex += 2;
        }

        bool no_id_breaks = (v_bits & 32) == 32;
        int max_pos = 0;
        if (!no_id_breaks)
        {
            max_pos = (ushort)((bytes[bIndex+1]<<8) | bytes[bIndex]);
            bIndex += 2;
        }

        //unpack adjacency
        var hq = new byte[num_hq];
        // Flags are packed four to a byte, rounded up: 5 triangles take 10 bits, which is 2 bytes.
        var data_len = (num_hq*2+7)/8;
        UnpackBitsHQ(bytes, hq, num_hq, data_len, ref bIndex);

        //unpack ids
        var vq = new ushort[num_tr+3];
        // The first three ids are never stored, because first-use renumbering makes them 0, 1 and
        // 2.
        vq[0] = 0;
        vq[1] = 1;
        vq[2] = 2;
        if (no_id_breaks)
        {
            for (ushort i=3;i<num_tr+3;++i)
            {
                vq[i] = i;//since vq[i-1]+1 = i
            }
        }
        else
        {
            int offset = max_pos + 3;
            for (ushort i = 3; i < max_pos + 3; ++i)
            {
                vq[i] = i;
            }
            data_len = ((num_tr-max_pos)*v_bit_depth + 7)/8;
            if (v_bit_depth == 1)
            {
                UnpackBits1(bytes, vq, offset , v_id_min, num_tr+3, data_len, ref bIndex);
            }
            else if (v_bit_depth == 2)
            {
                UnpackBits2(bytes, vq, offset , v_id_min, num_tr+3, data_len, ref bIndex);
            }
            else if (v_bit_depth == 4)
            {
                UnpackBits4(bytes, vq, offset , v_id_min, num_tr+3, data_len, ref bIndex);
            }
            else
                UnpackBits(bytes, v_bit_depth, vq, offset, v_id_min, num_tr+3, data_len, ref bIndex);
        }
        return TriSpanner.Reconstruct(vq, hq, num_hq);
    }

    /// <summary>
    /// Splits each byte into four 2-bit flags, lowest bits first, in the order BitWriter wrote
    /// them. The last byte may be only partly used, so its loop stops at maxI and ignores the
    /// padding.
    /// </summary>
    public static void UnpackBitsHQ(byte[] packed, byte[] data, int maxI, int length, ref int bIndex)
    {
        int i = 0;
        byte cur;
        for (int c = bIndex; c < bIndex + length; ++c)
        {
            cur = packed[c];
            if (i < maxI - 3)
            {
                data[i++] = (byte)(cur & 0x3);
                data[i++] = (byte)((cur & 0xC) >> 2);
                data[i++] = (byte)((cur & 0x30) >> 4);
                data[i++] = (byte)((cur & 0xC0) >> 6);
            }
            else
            {
                while (i < maxI)
                {
                    data[i++] = (byte)(cur & 0x3);
                    cur >>= 2;
                }
            }
        }
        
        bIndex += length;
    }
    
    /// <summary>
    /// General decoder for n-bit fields packed low-first. Bytes are shifted into accum above the
    /// bits still pending, and n bits are taken from the bottom whenever enough are present. Each
    /// field becomes value + id_min + previous id, so data[i-1] must already be filled. maxI keeps
    /// the zero padding in the last byte from producing extra ids.
    /// </summary>
    public static void UnpackBits(byte[] packed, int n, ushort[] data, int i, int id_min, int maxI, int length, ref int bIndex)
    {
        int mask = (1 << n) - 1;
        int accum = 0;
        int bits = 0;
        for (var c = bIndex; c < bIndex + length; ++c)
        {
            accum |= packed[c] << bits;
            bits += 8;
            while (bits >= n && i < maxI)
            {
                data[i] = (ushort)((accum & mask) + id_min + data[i-1]);
                ++i;
                accum >>= n;
                bits -= n;
            }
        }

        bIndex += length;
    }

    /// <summary>
    /// Decodes eight 1-bit differences per byte, lowest bit first. When fewer than eight ids
    /// remain, the tail loop decodes only those.
    /// </summary>
    public static void UnpackBits1(byte[] packed, ushort[] data, int i, int id_min, int maxI, int length, ref int bIndex)
    {
        byte cur = 0;
        for (var c = bIndex; c < bIndex + length; ++c)
        {
            cur = packed[c];
            if (i < maxI-7)
            {
                data[i] = (ushort)((cur & 0x1) + id_min + data[i-1]);
                ++i;
                data[i] = (ushort)(((cur & 0x2) >> 1) + id_min + data[i-1]);
                ++i;
                data[i] = (ushort)(((cur & 0x4) >> 2) + id_min + data[i-1]);
                ++i;
                data[i] = (ushort)(((cur & 0x8) >> 3)+ id_min + data[i-1]);
                ++i;
                data[i] = (ushort)(((cur & 0x10) >> 4)+ id_min + data[i-1]);
                ++i;
                data[i] = (ushort)(((cur & 0x20) >> 5)+ id_min + data[i-1]);
                ++i;
                data[i] = (ushort)(((cur & 0x40) >> 6)+ id_min + data[i-1]);
                ++i;
                data[i] = (ushort)(((cur & 0x80) >> 7)+ id_min + data[i-1]);
                ++i;
            }
            else
            {
                while (i < maxI)
                {
                    data[i] = (ushort)((cur & 0x1) + id_min + data[i-1]);
                    ++i;
                    cur >>= 1;
                }
            }

        }

        bIndex += length;
    }

    public static void UnpackBits2(byte[] packed, ushort[] data, int i, int id_min, int maxI, int length, ref int bIndex)
    {
        byte cur = 0;
        for (var c = bIndex; c < bIndex + length; ++c)
        {
            cur = packed[c];
            if (i < maxI - 3)
            {
                data[i] = (ushort)((cur & 0x3) + id_min + data[i - 1]);
                ++i;
                data[i] = (ushort)(((cur & 0xC)>>2) + id_min + data[i - 1]);
                ++i;
                data[i] = (ushort)(((cur & 0x30)>>4) + id_min + data[i - 1]);
                ++i;
                data[i] = (ushort)(((cur & 0xC0)>>6)+ id_min + data[i - 1]);
                ++i;
            }
            else
            {
                while (i < maxI)
                {
                    data[i] = (ushort)((cur & 0x3) + id_min + data[i - 1]);
                    ++i;
                    cur >>= 2;
                }
            }

        }

        bIndex += length;
    }

    /// <summary>
    /// Decodes two 4-bit differences per byte, low nibble first. If only one id remains, the high
    /// nibble is padding and is skipped.
    /// </summary>
    public static void UnpackBits4(byte[] packed, ushort[] data, int i, int id_min, int maxI, int length, ref int bIndex)
    {
        byte cur = 0;
        for (var c = bIndex; c < bIndex + length; ++c)
        {
            cur = packed[c];
            if (i < maxI - 1)
            {
                data[i] = (ushort)((cur & 0xF) + id_min + data[i - 1]);
                ++i;
                data[i] = (ushort)(((cur & 0xF0)>>4) + id_min + data[i - 1]);
                ++i;
            }
            else
            {
                data[i] = (ushort)((cur & 0xF) + id_min + data[i - 1]);
                ++i;
            }
        }

        bIndex += length;
    }
}
