/*
 * Converts between an indexed triangle list and a walk encoding. Deconstruct walks edge-connected
 * triangles and reports, per walk, the vertex ids and a 2-bit flag per triangle naming its
 * still-unvisited neighbours. Reconstruct replays the walk from those ids and flags with a FIFO of
 * branch points, dequeued in the same order Deconstruct queued its deferred neighbours. Neighbours
 * come from BuildAdjacency, which requires each edge to be shared by at most two triangles with
 * opposite winding.
 */
using System.Collections.Generic;
using System;

static class TriSpanner
{
    /// <summary>
    /// Each id after a walk's first two closes a triangle with the current edge v0-v1. Flag bit 1
    /// keeps v0 and moves v1 to the new vertex, while bit 0 alone moves v0. Both bits set queue
    /// this triangle for later. No bits resumes the oldest queued triangle from its (third, second)
    /// vertices, or starts a new walk when the queue is empty.
    /// </summary>
    public static ushort[] Reconstruct(ushort[] vq, byte[] hq, int count)
    {
        var vqi = -1;
        var hqi = -1;
        var vq_len = vq.Length;
        var hq_len = hq.Length;
        var subsequents = new Queue<int>();
        var tris = new ushort[count*3];
        int ti_b = 0;

        while (ti_b < count*3)
        {
            ushort v0 = 0;
            ushort v1 = 0;
            ushort v2 = 0;
            int b = 0;

            v0 = vq[++vqi];
            v1 = vq[++vqi];

            while (++vqi != vq_len && ++hqi != hq_len)
            {
                v2 = vq[vqi];
                b = hq[hqi];

                tris[ti_b++] = v0;
                tris[ti_b++] = v1;
                tris[ti_b++] = v2;

                if ((b & 0x2) != 0)
                {
                    if ((b & 0x1) != 0)
                    {
                        subsequents.Enqueue(ti_b - 3);
                    }
                    v1 = v2;
                    continue;
                }

                if ((b & 0x1) != 0)
                {
                    v0 = v2;
                    continue;
                }
                
                if (subsequents.Count == 0)
                {
                    break;
                }

                int branch_time = subsequents.Dequeue();
                int mod = branch_time % 3;
                int bt_last = branch_time - mod;
                v0 = tris[bt_last + (mod + 2) % 3];
                v1 = tris[bt_last + (mod + 1) % 3];
            }
        }

        return tris;
    }
    public static void Deconstruct(int[] tris, Action<List<int>, List<int>> callback)
    {
        var adjs = BuildAdjacency(tris);
        var done = new bool[adjs.Length / 3];
        var queue = new Queue<long>();

        while (true)
        {
            var front = FindStartEdge(adjs, done);
            if (front < 0) break;

            var id_list = new List<int>();
            var hq_list = new List<int>();

            // Trace as far away from front as possible
            while (front >= 0)
            {
                var fi = front / 3;
                if (done[fi])
                {
                    if (queue.Count == 0) break;
                    var deferred = queue.Dequeue();
                    var l = (int)(deferred >> 32);
                    if (done[l / 3])
                    {
                        // A deferred neighbour that was already reached another way is dropped.
                        // Bit 0 of the flag it was queued from is cleared, so Reconstruct does not
                        // queue that branch either.
                        hq_list[(int)(deferred & 0x7fffffff)] &= 2;
                    }
                    else
                    {
                        front = l;
                    }
                    continue;
                }

                var tb = fi * 3;
                var ti0 = front - tb;
                var ti1 = (ti0 + 1) % 3;
                var ti2 = (ti0 + 2) % 3;
                // Only a walk's first triangle contributes its two entry-edge vertices. Later
                // triangles add just the corner opposite the edge they were entered through, which
                // keeps the winding.
                if (id_list.Count == 0)
                {
                    id_list.Add(tris[tb + ti1]);
                    id_list.Add(tris[tb + ti2]);
                }
                id_list.Add(tris[front]);
                done[fi] = true;

                var edg1 = adjs[tb + ti1];
                var edg2 = adjs[tb + ti2];
                var has1 = edg1 >= 0 && !done[edg1 / 3];
                var has2 = edg2 >= 0 && !done[edg2 / 3];
                hq_list.Add((has1 ? 1 : 0) | (has2 ? 2 : 0));
                if (has2)
                {
                    // When both neighbours are open, the walk follows edg2 and queues edg1. The
                    // queued value packs the corner in the high 32 bits and this flag's index in
                    // the low bits.
                    if (has1) queue.Enqueue(((long)edg1 << 32) | (long)(hq_list.Count - 1));
                    front = edg2;
                }
                else if (has1)
                {
                    front = edg1;
                }
            }
            callback(id_list, hq_list);
        }
    }

    /// <summary>
    /// Returns a border-facing corner of the first unvisited triangle that has one. Otherwise it
    /// returns the last unvisited triangle's first corner, or -1 once every triangle is visited.
    /// </summary>
    static int FindStartEdge(int[] adjs, bool[] done)
    {
        int of = -1;
        for (int i = 0; i < done.Length; ++i)
        {
            if (done[i])
                continue;
            of = i * 3;

            for (int j = 0; j < 3; ++j)
            {
                if (adjs[of + j] < 0)
                {
                    return of + j;
                }
            }
        }
        return of;
    }

    /// <summary>
    /// For each triangle corner, stores the neighbour's corner across the opposite edge, or -1 on a
    /// border. Edges are keyed as two 32-bit ids in one ulong, so a consistently wound neighbour,
    /// walking the edge the other way, is found under the reversed key.
    /// </summary>
    static int[] BuildAdjacency(int[] tris)
    {
        var adjs = new int[(tris.Length / 3) * 3];
        var edgelist = new Dictionary<ulong, ulong>();

        for (int c = 0; c < adjs.Length; c += 3)
        {
            for (int l = 0; l < 3; ++l)
            {
                adjs[c + l] = -1;
                var e1 = (ulong)tris[c + (l + 1) % 3];
                var e0 = (ulong)tris[c + (l + 2) % 3];
                var key12 = e1 | (e0 << 32);
                ulong val01;

                if (!edgelist.TryGetValue(key12, out val01))
                {
                    key12 = e0 | (e1 << 32);
                    if (edgelist.ContainsKey(key12))
                    {
                        throw new ArgumentException("Mesh is non-manifold!");
                    }
                    edgelist.Add(key12, (ulong)(c + l + 1));
                }
                else if (val01 <= 0xffffffff)
                {
                    edgelist[key12] = val01 | ((ulong)(c + l + 1) << 32);
                    var edg = (int)val01 - 1;
                    adjs[c + l] = edg;
                    adjs[edg] = c + l;
                }
                else
                {
                    throw new ArgumentException("Mesh is non-manifold!");
                }
            }
        }
        return adjs;
    }
}
