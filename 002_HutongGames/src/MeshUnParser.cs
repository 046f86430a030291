/*
 * Decodes compact binary mesh assets into Unity meshes and assigns them to objects, keeping a
 * reference-counted cache keyed by asset, mirror flag and render flag. Unpack first looks for an
 * exact cached entry, then for the entry that differs only in mirroring and flips it, and only
 * otherwise parses the bytes through BytesConvertToMesh. That parser walks the header, bind poses,
 * per-part vertices, bone weights, gradient UVs and triangles with one static byte cursor. For
 * render entries the decoded mesh is drawn into a render texture and replaced by a textured quad.
 * Decrement undoes one Unpack and destroys the assets when the count reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MeshUnParser {

    /// <summary>
    /// Cache of every mesh built here; each MeshNum counts how many Unpack calls share it. Unpack
    /// or Decrement creates it on first use.
    /// </summary>
    public static Dictionary<LinkHash, MeshNum> UnPackedMeshes;

    /// <summary>
    /// Drops all cache entries without destroying their meshes, materials or textures, and leaves a
    /// null dictionary null.
    /// </summary>
    public static void ClearDictionary() {
        if (UnPackedMeshes != null) {
            UnPackedMeshes.Clear();
        }
    }

    /// <summary>
    /// Assigns a mesh, and for render links a material, to the container's transform, reusing a
    /// cache entry when one exists. Each call should be balanced by one Decrement with the same
    /// link, mirror and render values, since those three form the key.
    /// </summary>
    public static void Unpack(BytesLinkContainer blink) {

        // define some vars
        Transform transform = blink.transform;

        // Decrement builds its key the same way, so both must read the same three fields.
        LinkHash ta1 = new LinkHash(blink.link, blink.mirror, blink.render);

        if (UnPackedMeshes == null) {
            UnPackedMeshes = new Dictionary<LinkHash, MeshNum>();
        }

        // Exact hit: share the cached assets and bump the count.
        if (UnPackedMeshes.ContainsKey(ta1)) {
            SetMeshAndMatFromExisting(transform, ta1);
            return;
        }
        // check whether opposite version of bytes link already exists
        // will be used for mirroring
        LinkHash ta2 = new LinkHash(ta1.text, !ta1.mirror, ta1.render);

        // Only the mirror flag differs, so the cached geometry is flipped instead of parsing the
        // bytes again; for render entries the material is shared too.
        if (UnPackedMeshes.ContainsKey(ta2)) {
            SetMeshAndMatFromMirrored(transform, ta1, ta2);
            return;
        }

        // no previous mesh exists, generate one
        // go to appropriate function if a mesh render is required or not
        if (!ta1.render) {
            GenerateNotRenderMesh(blink, transform, ta1);
        } else {
            GenerateRenderMesh(blink, transform, ta1);
        }

    }

    /// <summary>
    /// Builds a flat textured quad: the full mesh is drawn into a render texture at
    /// blink.optimalAngle, and a four-vertex mesh showing that texture replaces it. Rendering
    /// always uses the unmirrored geometry; mirroring is applied to the quad afterwards, so the
    /// flipped quad shows the image reversed.
    /// </summary>
    private static void GenerateRenderMesh(BytesLinkContainer blink, Transform transform, LinkHash ta) {
        Mesh newMesh, mesh;
        Material newMat;
        // if mirror id found, derive from opposite material
        LinkHash ta2 = new LinkHash(ta.text, false, false);
        if (UnPackedMeshes.ContainsKey(ta2)) {
            mesh = UnPackedMeshes[ta2].mesh;

            // The cached mesh is only read here; it still belongs to its own entry and is not
            // destroyed.
            newMat = RenderMeshToTex(
                mesh,
                transform.GetComponent<Renderer>(),
                out newMesh,
                blink.optimalAngle
            );

            if (ta.mirror) {
                newMesh = MirrorAndDestroy(newMesh);
            }

            SetMesh(transform, newMesh);
            SetMaterial(transform, newMat);
            UnPackedMeshes.Add(ta, new MeshNum(newMesh, 1, newMat));

        } else {
            // create mesh for first time
            mesh = BytesConvertToMesh(blink);

            newMat = RenderMeshToTex(
                mesh,
                transform.GetComponent<Renderer>(),
                out newMesh,
                blink.optimalAngle
            );
            // Nothing holds the freshly parsed mesh once the quad exists, so it is destroyed here.
            Object.Destroy(mesh);

            if (ta.mirror) {
                newMesh = MirrorAndDestroy(newMesh);
            }

            SetMesh(transform, newMesh);
            SetMaterial(transform, newMat);
            UnPackedMeshes.Add(ta, new MeshNum(newMesh, 1, newMat));
        }
    }

    /// <summary>
    /// Parses the bytes straight into the object's mesh with no texture; the entry starts with a
    /// count of one.
    /// </summary>
    private static void GenerateNotRenderMesh(BytesLinkContainer blink, Transform transform, LinkHash ta) {
        Mesh localMesh = BytesConvertToMesh(blink);
        if (ta.mirror) {
            localMesh = MirrorAndDestroy(localMesh);
        }

        SetMesh(transform, localMesh);
        UnPackedMeshes.Add(ta, new MeshNum(localMesh));
    }

    private static void SetMeshAndMatFromExisting(Transform transform, LinkHash ta) {
        // MeshNum is a class, so the increment changes the stored entry in place.
        UnPackedMeshes[ta].num++;
        if (!ta.render) {
            SetMesh(transform, UnPackedMeshes[ta].mesh);
        } else {
            SetMesh(transform, UnPackedMeshes[ta].mesh);
            transform.GetComponent<Renderer>().sharedMaterial = UnPackedMeshes[ta].mat;
        }
    }

    /// <summary>
    /// Creates a new flipped copy of the opposite entry's mesh, but the material is the same object
    /// the opposite entry holds, which Decrement relies on when deciding whether to destroy it.
    /// </summary>
    private static void SetMeshAndMatFromMirrored(Transform transform, LinkHash ta, LinkHash ta2) {
        Mesh oppMesh = MirrorMesh(UnPackedMeshes[ta2].mesh);
        SetMesh(transform, oppMesh);
        if (!ta.render) {
            UnPackedMeshes.Add(ta, new MeshNum(oppMesh, 1));
        } else {
            Material oppMat = UnPackedMeshes[ta2].mat;
            SetMaterial(transform, oppMat);
            UnPackedMeshes.Add(ta, new MeshNum(oppMesh, 1, oppMat));
        }
    }

    /// <summary>
    /// Releases one use of the entry Unpack made for these link, mirror and render values; an
    /// unknown key is ignored. At zero the mesh is destroyed and the entry removed.
    /// </summary>
    public static void Decrement(BytesLinkContainer blink) {
        //define some vars
        LinkHash ta = new LinkHash(blink.link, blink.mirror, blink.render);

        if (UnPackedMeshes == null) {
            UnPackedMeshes = new Dictionary<LinkHash, MeshNum>();
        }

        // get entry of container
        if (UnPackedMeshes.ContainsKey(ta)) {
            UnPackedMeshes[ta].num--;
            if (UnPackedMeshes[ta].num <= 0) {
                // delete mesh
                MeshNum meshNum = UnPackedMeshes[ta];
                Object.Destroy(meshNum.mesh);
                if (ta.render) {
                    // check whether opposite exists. If case it does, don't bother destroying material and texture
                    LinkHash ta2 = new LinkHash(ta.text, !ta.mirror, true);
                    if (!UnPackedMeshes.ContainsKey(ta2)) {
                        Object.Destroy(meshNum.mat.mainTexture);
                        Object.Destroy(meshNum.mat);
                    }
                }
                UnPackedMeshes.Remove(ta);
                // Runs for every entry that reaches zero, so freeing many entries in a row
                // triggers one unload pass each.
                Resources.UnloadUnusedAssets();
            }
        }

    }

    /// <summary>
    /// Scratch state for the current part's gradient: vc is the origin, vr and vu the axes (vr
    /// alone for RSpace), and grad the value written to uv2. They keep their last values between
    /// parts.
    /// </summary>
    static Vector2 vc, vr, vu, grad;
    /// <summary>
    /// Read cursor into the asset bytes, shared by every reader below. Each reader starts at bIndex
    /// and leaves it just past what it consumed, so readers must be called in the exact order of
    /// the byte layout; BytesConvertToMesh resets it to zero.
    /// </summary>
    static int bIndex;

    /// <summary>
    /// Parses a whole asset into a new Mesh. The layout, in order, is: header byte, optional
    /// accuracy byte, optional bind poses, vertex count, part count, per-part gradient types, index
    /// bit width, gradient indices, then each part. Returns null and logs an error when the link is
    /// missing; the caller owns the returned mesh.
    /// </summary>
    public static Mesh BytesConvertToMesh(BytesLinkContainer currObj) {

        TextAsset text = currObj.link;

        if (text == null) {
            Debug.LogError("link is empty");
            return null;
        }

        Mesh m = new Mesh();
        byte[] bytes = text.bytes;
        bIndex = 0;

        // header: part type, bone weight flag and accuracy
        int head = bytes[bIndex++];
        // The low two bits select the UV layout: 0 gives no UVs, 1 gives uv only, 2 gives uv plus
        // uv2.
        int parts = head &  3;
        bool containsBoneWeights = (head & 64) == 64;
        int accuracy = (head &  128) == 128 ? bytes[bIndex++] : 0;

        // creates invariant scale that is used throughout the entire asset
        float mult = 1 / Mathf.Pow(2, accuracy);

        // unpack bone poses
        // 'boneCountBits' is required by meshes that contain bone poses
        //      although it is created at this stage, it is used at the bone parsing
        //      of each mesh block.
        int skinLength = 0;
        if (containsBoneWeights) {
            skinLength = ReadBindPoses(bytes,m );
        }
        // The result is only used when bone weights are read: 2 bones give 1 bit and 5 bones give
        // (int)Log2(4)+1 = 3 bits; a single bone (or none) still takes 1 bit, as TriSerializer's
        // RangeBits gives for one value, since Log(0) would be -infinity.
        int boneCountBits = skinLength > 1 ? (int) Mathf.Log(skinLength - 1, 2) + 1 : 1;

        // create mesh - vertex count and then colldown count
        int totalVertexCount = (ushort)(bytes[bIndex + 1] << 8 | bytes[bIndex]);
        bIndex += 2;
        // Part count; both 16-bit values are little-endian, low byte first.
        int colDown = (short)(bytes[bIndex + 1] << 8 | bytes[bIndex]);
        bIndex += 2;
        Vector3[] vert = new Vector3[totalVertexCount];
        // One gradient type per part: 1 bit when parts is 1 (values 0-1), 2 bits when parts is 2
        // (values 0-3). The byte count rounds up, e.g. 5 parts at 2 bits take (10 + 7) >> 3 = 2
        // bytes, which unpack to 8 values; only the first colDown are used.
        int[] triCountBits = parts == 1 ? UnpackBits(bytes, 1, colDown + 7 >> 3) : parts == 2 ? UnpackBits(bytes, 2, colDown * 2 + 7 >> 3) : null;
        // Bit width of the gradient indices, read after the gradient types and before the indices
        // themselves.
        byte indexBits = parts == 1 || parts == 2 ? bytes[bIndex++] : (byte)0x0;
        // Per-part gradient index, each indexBits wide, passed to ReadMeshPart as gradIndex and
        // stored in uv.y or uv2.y.
        int[] indexCounts = parts == 1 || parts == 2 ? UnpackBits(bytes, indexBits, colDown * indexBits + 7 >> 3) : null;
        // The arrays are sized for the whole mesh, and each part fills its own slice.
        Vector2[] uv = parts == 1 || parts == 2 ? new Vector2[totalVertexCount] : null;
        Vector2[] uv2 = parts == 2 ? new Vector2[totalVertexCount] : null;
        BoneWeight[] boneWeights = containsBoneWeights ? new BoneWeight[totalVertexCount] : null;

        // if colDown doesn't exist, the mesh only contains parts
        // with the exact same meshparse specification (vertex formatting included), 
        // so we don't need to do additional function calls per object
        int currIndex = 0;
        // Each part's triangle indices are local to that part; triStart remembers the part's first
        // vertex so the indices can be offset later.
        ushort[][] tris = new ushort[colDown][];
        int[] triStart = new int[colDown];
        for (int i = 0; i < colDown; i++) {
            triStart[i] = currIndex;
            if (parts != 0) {
                // ReadMeshPart advances currIndex past the part's vertices, so the parts fill vert
                // back to back.
                tris[i] = ReadMeshPart(
                    bytes, containsBoneWeights, accuracy, mult, boneCountBits, vert, uv, uv2, boneWeights,
                    ref currIndex, triCountBits[i], indexCounts[i], parts
                );
            } else {
                tris[i] = ReadMeshPart(
                    bytes, containsBoneWeights, accuracy, mult, boneCountBits, vert, uv, uv2, boneWeights,
                    ref currIndex, 0, 0, parts
                );
            }
        }
        int triCount = 0;
        for (int i = 0; i < colDown; i++) {
            triCount += tris[i].Length;
        }
        int[] indiceClean = new int[triCount];

        //Populate master tri array

        int offset = 0;
        currIndex = 0;
        for (int j = 0; j < colDown; j++) {
            offset = triStart[j];
            for (int i = 0, itemSize = tris[j].Length; i < itemSize; i++) {
                // Shifts a local index by the part's first vertex, e.g. a part starting at vertex
                // 4 turns its index 0 into 4.
                indiceClean[currIndex + i] = tris[j][i] + offset;
            }
            currIndex += tris[j].Length;
        }

        // uv, uv2 and boneWeights stay null when the header does not call for them.
        m.vertices = vert;
        m.triangles = indiceClean;
        m.uv = uv;
        m.uv2 = uv2;
        m.boneWeights = boneWeights;

        return m;
    }

    /// <summary>
    /// Reads the skin data for one part: a 2-bit extra-bone count per vertex (0-3, so 1-4
    /// influences), then all bone indices packed at boneCountBits each, then one weight byte per
    /// extra bone.
    /// </summary>
    private static void ReadBoneWeights(byte[] bytes, int boneCountBits, BoneWeight[] boneWeights, int currIndex, int localMeshVertexCount) {

        int[] iD = UnpackBits(bytes, 2, localMeshVertexCount * 2 + 7 >> 3);
        int iDCount = 0;
        for (int d = 0; d < localMeshVertexCount; d++) {
            // Total influences in this part, which sets the size of the packed bone index block.
            iDCount += iD[d] + 1;
        }

        // precompute bone bits   
        int[] boneIndices = UnpackBits(bytes, boneCountBits, iDCount * boneCountBits + 7 >> 3);
        int currCounter = 0;

        // start iteration
        float diff, extra, lastWeight;
        float mult = 1 / 255f; // 0 - 1.0f
        for (int i = 0; i < localMeshVertexCount; i++) {

            // get bone distortions
            //      difference of the last two weights are calculated in the end, based on the
            //      assumption that the total weight of all influences will be normalized and equals 1.
            int numOfBones = iD[i];

            // Weights are stored for every influence but the last, and the last takes the rest of
            // 1. For example, two bones with byte 191 give weight0 = 191/255 ≈ 0.749 and weight1 ≈
            // 0.251. A single bone gets weight0 = 1.
            boneWeights[currIndex + i].boneIndex0 = boneIndices[currCounter++];         // first bone
            if (numOfBones > 0) {
                boneWeights[currIndex + i].boneIndex1 = boneIndices[currCounter++];     // second bone
                diff = bytes[bIndex++] * mult;       // get weight
                boneWeights[currIndex + i].weight0 = diff;
                if (numOfBones > 1) {
                    boneWeights[currIndex + i].boneIndex2 = boneIndices[currCounter++]; // third bone
                    extra = bytes[bIndex++] * mult;
                    boneWeights[currIndex + i].weight1 = extra;
                    if (numOfBones > 2) {
                        boneWeights[currIndex + i].boneIndex3 = boneIndices[currCounter++]; // fourth bone
                        lastWeight = bytes[bIndex++] * mult;
                        boneWeights[currIndex + i].weight2 = lastWeight;
                        boneWeights[currIndex + i].weight3 = 1 - lastWeight - extra - diff;
                    } else {
                        boneWeights[currIndex + i].weight2 = 1 - extra - diff;
                    }
                } else {
                    boneWeights[currIndex + i].weight1 = 1 - diff;
                }
            } else {
                boneWeights[currIndex + i].weight0 = 1;
            }
        }
    }

    // read the bind poses from the binary
    private static int ReadBindPoses(byte[] b, Mesh m) {
        // The bone count is one byte, so there are at most 255 poses.
        int skinLength = b[bIndex++];
        Matrix4x4[] poses = new Matrix4x4[skinLength];

        // read each float little-endian
        int tempCal = bIndex + 3;
        // Each pose is six 4-byte floats (24 bytes). tempCal starts at a float's highest byte and
        // counts down, relying on C#'s left-to-right evaluation of operands, so the first byte in
        // the stream becomes the lowest byte of the value. Adding 7 then jumps from the float's
        // first byte to the next float's highest byte.
        for (int i = 0; i < skinLength; i++) {
            // Only the 2D affine parts are stored: the upper-left 2x2 block and the x and y
            // translation. Every other entry stays zero from the array default, apart from m22 and
            // m33.
            poses[i].m00 = toFloat((b[tempCal--] << 24) | (b[tempCal--] << 16) | (b[tempCal--] << 8) | b[tempCal]);
            tempCal += 7;
            poses[i].m10 = toFloat((b[tempCal--] << 24) | (b[tempCal--] << 16) | (b[tempCal--] << 8) | b[tempCal]);
            tempCal += 7;
            poses[i].m01 = toFloat((b[tempCal--] << 24) | (b[tempCal--] << 16) | (b[tempCal--] << 8) | b[tempCal]);
            tempCal += 7;
            poses[i].m11 = toFloat((b[tempCal--] << 24) | (b[tempCal--] << 16) | (b[tempCal--] << 8) | b[tempCal]);
            tempCal += 7;
            poses[i].m03 = toFloat((b[tempCal--] << 24) | (b[tempCal--] << 16) | (b[tempCal--] << 8) | b[tempCal]);
            tempCal += 7;
            poses[i].m13 = toFloat((b[tempCal--] << 24) | (b[tempCal--] << 16) | (b[tempCal--] << 8) | b[tempCal]);
            // reset for next binpose
            tempCal += 7;

            // last part of matrix
            poses[i].m22 = 1;
            poses[i].m33 = 1;
        }
        // tempCal is local, so the shared cursor is moved past all the poses at once.
        bIndex += 24 * skinLength;

        m.bindposes = poses;

        return skinLength;
    }

    /// <summary>
    /// Reads one part: depth byte, vertex count, optional gradient vectors, quantized x and y,
    /// optional bone weights, UVs and triangles. It writes vertices currIndex through currIndex +
    /// vertexG - 1 of the shared arrays and returns the part's local triangle indices.
    /// </summary>
    static ushort[] ReadMeshPart(byte[] baseStream, bool containsBoneWeights, int accuracy, float mult,
        int boneCountBits, Vector3[] vert, Vector2[] uv, Vector2[] uv2, BoneWeight[] boneWeights,
        ref int currIndex, int gradType, int gradIndex, int meshType) {

        // Depth is a byte scaled by -1/100, so z runs from 0 down to -2.55.
        float z = -baseStream[bIndex++] / 100f;
        int vertexG = (ushort)(baseStream[bIndex + 1] << 8 | baseStream[bIndex]);
        bIndex += 2;
        // Despite its name, this is the exclusive end vertex of the part.
        int indexCount = currIndex + vertexG;

        // read in gradient vector
        float mag;
        if (gradType > 0) {
            vc.x = (short)(baseStream[bIndex + 1] << 8 | baseStream[bIndex]);
            bIndex += 2;
            vc.y = (short)(baseStream[bIndex + 1] << 8 | baseStream[bIndex]);
            bIndex += 2;
            vr.x = (short)(baseStream[bIndex + 1] << 8 | baseStream[bIndex]);
            bIndex += 2;

            if (gradType == 1) {     // RSpace
                vr.y = (short)(baseStream[bIndex + 1] << 8 | baseStream[bIndex]);
                bIndex += 2;
                // Dividing by the squared length makes the dot product below 0 at vc and 1 at vc +
                // vr. For example, vr = (4, 0) becomes (0.25, 0), and a point 4 units right of vc
                // gets u = 1.
                mag = (vr.x * vr.x) + (vr.y * vr.y);
                vr.x = vr.x / mag;
                vr.y = vr.y / mag;
            } else {               // RUSpace
                vr.y = (short)(baseStream[bIndex + 1] << 8 | baseStream[bIndex]);
                bIndex += 2;
                vu.x = (short)(baseStream[bIndex + 1] << 8 | baseStream[bIndex]);
                bIndex += 2;
                vu.y = (short)(baseStream[bIndex + 1] << 8 | baseStream[bIndex]);
                bIndex += 2;
                // After inversion, the loop below maps a point to its coordinates in the vr, vu
                // basis. For example, vr = (2, 0) and vu = (0, 4) become (0.5, 0) and (0, 0.25),
                // so vc + (2, 4) gets uv (1, 1).
                inverse2x2();
            }
        }

        // get the amount of bits used in quantization for x and y
        // get zeroing position values
        float minx = (short)(baseStream[bIndex + 1] << 8 | baseStream[bIndex]) / 8f;
        bIndex += 2;
        float miny = (short)(baseStream[bIndex + 1] << 8 | baseStream[bIndex]) / 8f;
        bIndex += 2;

        // get accuracy bits (added to lgx and lgy) - extremely important,
        // this is what differentiates chunks by quantization amounts
        int lgx = baseStream[bIndex++] + accuracy;
        int lgy = baseStream[bIndex++] + accuracy;

        // pre-compute unpacking lengths
        int xL = vertexG * lgx + 7 >> 3;
        int yL = vertexG * lgy + 7 >> 3;

        // fill vert array with new vertex per block
        UnpackToVertex(vert, z, currIndex, indexCount, baseStream, lgx, lgy, xL, yL, minx, miny, mult);

        // get bone weights
        if (containsBoneWeights) {
            // The bone weight bytes sit between the coordinates and the triangles, so this must
            // run before TriSerializer.Read.
            ReadBoneWeights(baseStream, boneCountBits, boneWeights, currIndex, vertexG);
        }

        // if merge type is one, just read in uv only
        if (meshType == 1) {
            // With parts 1 the gradient type comes from 1-bit values, so only types 0 and 1 can
            // reach here. Type 0 leaves uv.x at zero.
            switch (gradType) {
                case 0:
                    for (int i = currIndex; i < indexCount; i++) {
                        uv[i].y = gradIndex;
                    }
                    break;
                case 1:
                    for (int i = currIndex; i < indexCount; i++) {
                        uv[i].x = (vert[i].x - vc.x) * vr.x + (vert[i].y - vc.y) * vr.y;
                        uv[i].y = gradIndex;
                    }
                    break;
            }
            // otherwise read in uv2
        } else if (meshType == 2) {
            // uv2 carries the gradient type shifted to -1, 0 or 1 in x and the gradient index in
            // y, the same for every vertex of the part.
            grad.x = gradType - 1;
            grad.y = gradIndex;
            switch (gradType) {
                case 0:
                    for (int i = currIndex; i < indexCount; i++) {
                        uv2[i] = grad;
                    }
                    break;
                case 1:
                    for (int i = currIndex; i < indexCount; i++) {
                        uv[i].x = (vert[i].x - vc.x) * vr.x + (vert[i].y - vc.y) * vr.y;
                        uv2[i] = grad;
                    }
                    break;
                case 2:
                    
                    // Linear Gradient - sans optimization
                    Vector2 tempEx;
                    for (int i = currIndex; i < indexCount; i++) {
                        tempEx.x = vert[i].x - vc.x;
                        tempEx.y = vert[i].y - vc.y;
                        uv[i].x = tempEx.x * vr.x + tempEx.y * vu.x;
                        uv[i].y = tempEx.x * vr.y + tempEx.y * vu.y;
                        uv2[i] = grad;
                    }
                    break;
            }
        }

        // read triangle indices of this section

        ushort[] tri = TriSerializer.Read(baseStream, ref bIndex);
        // Through ref, this hands the next part its first vertex.
        currIndex += vertexG;

        return tri;

    }

    // Mirrors a mesh made here and destroys the unmirrored one, which nothing else holds.
    private static Mesh MirrorAndDestroy(Mesh mesh) {
        Mesh mirrored = MirrorMesh(mesh);
        Object.Destroy(mesh);
        return mirrored;
    }

    /// <summary>
    /// Builds a new mesh flipped across the y axis by negating x. Only positions, triangles, both
    /// UV sets, colors, bone weights and bind poses are carried over.
    /// </summary>
    public static Mesh MirrorMesh(Mesh orig) {
        Mesh newMesh = new Mesh();
        // get original data, then edit it to create a mirrored mesh
        Vector3[] origVert = orig.vertices;
        int[] origTri = orig.triangles;

        for (int i = 0; i < origVert.Length; i++) {
            Vector3 p = origVert[i];
            p.x = -p.x;
            origVert[i] = p;
        }

        int temp, i1, i2;
        // Negating x reverses the winding of every triangle, so swapping its second and third
        // index restores the facing direction, e.g. (0, 1, 2) becomes (0, 2, 1).
        for (int i = 0; i < origTri.Length; i += 3) {
            i1 = i + 1;
            i2 = i + 2;
            temp = origTri[i1];
            origTri[i1] = origTri[i2];
            origTri[i2] = temp;
        }

        // recreate mesh
        newMesh.vertices = origVert;
        newMesh.triangles = origTri;

        Vector2[] origUv;

        origUv = orig.uv;
        // Optional channels are copied only when the source has them.
        if (origUv.Length > 0) {
            newMesh.uv = origUv;
        }

        origUv = orig.uv2;
        if (origUv.Length > 0) {
            newMesh.uv2 = origUv;
        }

        Color[] origCol = orig.colors;
        if (origCol.Length > 0) {
            newMesh.colors = origCol;
        }

        BoneWeight[] origWeights = orig.boneWeights;
        if (origWeights.Length > 0) {
            newMesh.boneWeights = origWeights;
            newMesh.bindposes = orig.bindposes;
        }

        return newMesh;
    }

    public static void SetMaterial(Transform t, Material m) {
        t.GetComponent<Renderer>().sharedMaterial = m;
    }

    // reinterpret the bits of an int as a float
    unsafe public static float toFloat(int n) {
        // This needs the project compiled with unsafe code allowed.
        return *(float*)&n;
    }

    // find inverse of vr and vu values
    public static void inverse2x2() {
        // Treats vr and vu as the columns of a 2x2 matrix and replaces them with the columns of
        // its inverse: swap the diagonal, negate the off-diagonal and divide all by the
        // determinant key.
        float key = vr.x * vu.y - vr.y * vu.x;
        float temp = vr.x;
        vr.x = vu.y / key;
        vu.y = (temp / key);
        vr.y /= -key;
        vu.x /= -key;
    }

    /// <summary>
    /// Assigns through sharedMesh so one cached mesh can serve many objects. A skinned renderer
    /// takes precedence, and an object with neither component gets a new MeshFilter.
    /// </summary>
    public static void SetMesh(Transform t, Mesh m) {
        SkinnedMeshRenderer renderF = t.GetComponent<SkinnedMeshRenderer>();
        if (renderF != null) {
            renderF.sharedMesh = m;
        } else {
            MeshFilter meshF = t.GetComponent<MeshFilter>();
            if (meshF != null) {
                meshF.sharedMesh = m;
            } else {
                t.gameObject.AddComponent<MeshFilter>().sharedMesh = m;
            }
        }
    }

    /// <summary>
    /// Cache key. Equals compares the asset with Unity's object equality plus both flags, and never
    /// matches a key whose text is null. GetHashCode ignores render, so the render and plain
    /// entries of one asset share a bucket and only Equals separates them.
    /// </summary>
    public struct LinkHash {
        public TextAsset text;
        public bool mirror;
        public bool render;

        public LinkHash(TextAsset text, bool mirror, bool render = false) {
            this.text = text;
            this.mirror = mirror;
            this.render = render;
        }

        public override bool Equals(object obj) {
            LinkHash lh = (LinkHash)obj;
            if (lh.text == null) {
                return false;
            }

            return this.text == lh.text && this.mirror == lh.mirror && this.render == lh.render;
        }

        public override int GetHashCode() {
            return (text == null ? 0 : text.GetHashCode()) + (mirror ? 1 : 0);
        }
    }

    /// <summary>
    /// Cache entry: num counts the live Unpack calls sharing mesh, and mat is null for entries
    /// without rendering.
    /// </summary>
    public class MeshNum {
        public Mesh mesh;
        public int num;
        public Material mat;

        public MeshNum(Mesh m) {
            this.mesh = m;
            this.num = 1;
            this.mat = null;
        }

        public MeshNum(Mesh m, int num) {
            this.mesh = m;
            this.num = num;
            this.mat = null;
        }

        public MeshNum(Mesh m, Material mat) {
            this.mesh = m;
            this.num = 1;
            this.mat = mat;
        }

        public MeshNum(Mesh m, int num, Material mat) {
            this.mesh = m;
            this.num = num;
            this.mat = mat;
        }
    }

    // For re-rendering, we need to rotate the points in order to generate a boundary. We calculate that below
    public static Material RenderMeshToTex(Mesh m, Renderer r, out Mesh newM, float angle = 0) {

        // Rotates the vertices by angle and takes the 2D box around them in that rotated frame. It
        // then renders the mesh into a transparent texture of one pixel per unit (sizes truncated,
        // e.g. 100.7 becomes 100) and builds a quad covering the box rotated back by -angle.
        // Corners xMin yMin, xMin yMax, xMax yMax and xMax yMin get UVs (0,0), (0,1), (1,1) and
        // (1,0). The caller owns the returned material, its texture and newM.
        Vector3[] v = m.vertices;
        float sin = Mathf.Sin(0.017453292f * angle);
        float cos = Mathf.Cos(0.017453292f * angle);
        Vector2 tempV;

        // find max and min values
        float xMax = float.MinValue;
        float yMax = float.MinValue;
        float xMin = float.MaxValue;
        float yMin = float.MaxValue;

        for (int i = 0; i < v.Length; i++) {
            tempV = RotateV2(v[i], sin, cos);
            xMin = System.Math.Min(xMin, tempV.x);
            yMin = System.Math.Min(yMin, tempV.y);
            xMax = System.Math.Max(xMax, tempV.x);
            yMax = System.Math.Max(yMax, tempV.y);
        }

        float centerX = (xMin + xMax) / 2;
        float centerY = (yMin + yMax) / 2;

        // Depth comes from the original bounds; DrawMesh uses it to flatten the mesh along z.
        Bounds b = new Bounds(new Vector3(centerX, centerY, m.bounds.center.z), new Vector3(xMax - xMin, yMax - yMin, m.bounds.size.z));

        RenderTexture t = new RenderTexture((int) (xMax - xMin), (int) (yMax - yMin), 0, RenderTextureFormat.ARGB32);

        DrawMesh(m, r, b, t, angle);

        // create new mesh with data
        newM = new Mesh();

        newM.vertices = new Vector3[] {
                RotateV3(new Vector3(xMin, yMin, 0), -sin, cos),
                RotateV3(new Vector3(xMin, yMax, 0), -sin, cos),
                RotateV3(new Vector3(xMax, yMax, 0), -sin, cos),
                RotateV3(new Vector3(xMax, yMin, 0), -sin, cos)
                };
        newM.uv = new Vector2[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
        newM.triangles = new int[] { 0, 1, 2, 0, 2, 3 };



        // create new material and shader, then return.
        Material m2 = new Material(Shader.Find("BelderoUber/RGBA/T/Blend: Alpha"));
        m2.mainTexture = t;

        return m2;

    }

    // Draw single mesh into render texture
    private static void DrawMesh(Mesh mesh, Renderer rndr, Bounds bounds, RenderTexture rt, float angle = 0) {

        //construct a matrix for the "camera" transform

        Matrix4x4 matrix;
        // Shifts the mesh so its depth center sits at z 0 and applies the same rotation used for
        // the box. It also divides z by the depth, which is never magnified when the depth is
        // under 1, so the mesh is at most one unit deep.
        matrix = Matrix4x4.TRS(
            new Vector3(0f, 0f, -bounds.center.z),
            Quaternion.Euler(0f, 0f, angle),
            new Vector3(1f, 1f, 1f / Mathf.Max(bounds.size.z, 1f))
        );


        // cache previous RenderTexture, and set a new one as active
        RenderTexture original = RenderTexture.active;
        RenderTexture.active = rt;

        GL.PushMatrix();
        // Stretches the box's x and y range over the whole texture.
        GL.LoadPixelMatrix(bounds.min.x, bounds.max.x, bounds.min.y, bounds.max.y);
        // Clears to fully transparent, so the area outside the mesh stays see-through on the quad.
        GL.Clear(true, true, Color.clear);


        DrawMesh(mesh, matrix, rndr.sharedMaterials);

        // Pairs with PushMatrix above; the previous active texture is restored next.
        GL.PopMatrix();

        // reset active RenderTexture
        RenderTexture.active = original;

    }


    /// <summary>
    /// Enumerate the subemeshes of the mesh drawing each.
    /// </summary>
    static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material[] materials) {
        for (int index = 0; index < mesh.subMeshCount; ++index) {
            // Submeshes beyond the material count reuse the last material, e.g. 3 submeshes with 2
            // materials draw submesh 2 with material 1.
            Material material = materials[Mathf.Min(index, materials.Length - 1)];

            // Iterate through each pass
            for (int pass = 0; pass < material.passCount; ++pass) {
                // Activate the pass
                material.SetPass(pass);

                // Draws the specified submesh to the render target
                Graphics.DrawMeshNow(mesh, matrix, index);
            }
        }
    }

    // rotate point around 0,0 using sin and cos
    public static Vector2 RotateV2(Vector2 p, float sin, float cos) {
        return new Vector2(p.x * cos - p.y * sin, p.x * sin + p.y * cos);
    }

    // See above, but now as V3
    public static Vector3 RotateV3(Vector3 p, float sin, float cos) {
        return new Vector3(p.x * cos - p.y * sin, p.x * sin + p.y * cos, p.z);
    }

    

    #region Vertex Conversions

    // fill vert array with new vertex
    private static void UnpackToVertex(Vector3[] vert, float z, int currIndex, int maxIndex, byte[] bytes, int lgx, int lgy,
                                        int xL, int yL, float minx, float miny, float mult) {

        // Widths of 4 and 8 bits get dedicated paths, and other widths use the general bit
        // accumulator. The x block is read before the y block.
        if (lgx == 4) {
            UnpackToVertexX4(vert, currIndex, maxIndex, bytes, xL, minx, mult);
        } else if (lgx == 8) {
            UnpackToVertexX8(vert, currIndex, maxIndex, bytes, xL, minx, mult);
        } else {
            UnpackToVertexXN(vert, currIndex, maxIndex, bytes, lgx, xL, minx, mult);
        }

        if (lgy == 4) {
            UnpackToVertexY4(vert, currIndex, maxIndex, bytes, yL, miny, mult, z);
        } else if (lgy == 8) {
            UnpackToVertexY8(vert, currIndex, maxIndex, bytes, yL, miny, mult, z);
        } else {
            UnpackToVertexYN(vert, currIndex, maxIndex, bytes, lgy, yL, miny, mult, z);
        }

    }

    private static void UnpackToVertexXN(Vector3[] vert,int currIndex, int maxIndex, byte[] bytes, int lgx, int xL, float minx, float mult) {
        //setup masks
        int maskx = (1 << lgx) - 1;
        int tempx = 0, tShiftx = 0;
        int vIndex = currIndex;
        // Each byte is added above the bits still pending and values are taken from the low end,
        // so the first value sits in the lowest bits. The maxIndex check drops the padding bits in
        // the last byte.
        for (int i = bIndex; i < bIndex + xL; i++) {
            tempx |= bytes[i] << tShiftx;
            tShiftx += 8;
            while (tShiftx >= lgx && vIndex < maxIndex) {
                vert[vIndex++].x = minx + (tempx & maskx) * mult;
                tempx >>= lgx;
                tShiftx -= lgx;
            }
        }
        bIndex += xL;
    }

    private static void UnpackToVertexX4(Vector3[] vert, int currIndex, int maxIndex, byte[] bytes, int xL, float minx, float mult) {
        int vIndex = currIndex;
        int tempx = 0;
        for (int i = bIndex; i < bIndex + xL; i++) {
            tempx = bytes[i];
            // The low nibble comes first; when only one vertex is left, the last byte carries just
            // its low nibble.
            if (vIndex < maxIndex - 1) {
                vert[vIndex++].x = minx + (tempx & 15) * mult;
                vert[vIndex++].x = minx + ((tempx & 240) >> 4) * mult;
            } else {
                vert[vIndex++].x = minx + ((tempx & 15)) * mult;
            }
        }
        bIndex += xL;
    }

    private static void UnpackToVertexX8(Vector3[] vert, int currIndex, int maxIndex, byte[] bytes, int xL, float minx, float mult) {
        int vIndex = currIndex;
        for (int i = bIndex; i < bIndex + xL; i++) {
            vert[vIndex++].x = minx + bytes[i] * mult;
        }
        bIndex += xL;
    }

    private static void UnpackToVertexYN(Vector3[] vert, int currIndex, int maxIndex, byte[] bytes, int lgy, int yL, float miny, float mult, float z) {
        //setup masks
        int masky = (1 << lgy) - 1;
        int tempy = 0, tShifty = 0;
        int vIndex = currIndex;
        for (int i = bIndex; i < bIndex + yL; i++) {
            tempy |= bytes[i] << tShifty;
            tShifty += 8;
            while (tShifty >= lgy && vIndex < maxIndex) {
                // The y readers also set z, since all vertices of a part share one depth.
                vert[vIndex].z = z;
                vert[vIndex++].y = miny + (tempy & masky) * mult;
                tempy >>= lgy;
                tShifty -= lgy;
            }
        }
        bIndex += yL;
    }

    private static void UnpackToVertexY4(Vector3[] vert, int currIndex, int maxIndex, byte[] bytes, int yL, float miny, float mult, float z) {
        int vIndex = currIndex;
        int tempy = 0;
        for (int i = bIndex; i < bIndex + yL; i++) {
            tempy = bytes[i];
            if (vIndex < maxIndex - 1) {
                vert[vIndex].z = z;
                vert[vIndex++].y = miny + (tempy & 15) * mult;
                vert[vIndex].z = z;
                vert[vIndex++].y = miny + ((tempy & 240) >> 4) * mult;
            } else {
                vert[vIndex].z = z;
                vert[vIndex++].y = miny + ((tempy & 15)) * mult;
            }
        }
        bIndex += yL;
    }


    private static void UnpackToVertexY8(Vector3[] vert, int currIndex, int maxIndex, byte[] bytes, int yL, float miny, float mult, float z) {
        int vIndex = currIndex;
        for (int i = bIndex; i < bIndex + yL; i++) {
            vert[vIndex].z = z;
            vert[vIndex++].y = miny + bytes[i] * mult;
        }
        bIndex += yL;
    }

    #endregion

    #region Int Conversions

    /// <summary>
    /// Reads length bytes from bIndex and returns every n-bit value in them, lowest bits first. The
    /// array can be longer than the values wanted because the last byte's padding is unpacked too.
    /// </summary>
    public static int[] UnpackBits(byte[] packed, int n, int length) {
        if (n == 1) {
            return UnpackBits1(packed, length);
        }
        if (n == 2) {
            return UnpackBits2(packed, length);
        }
        if (n == 4) {
            return UnpackBits4(packed, length);
        }
        if (n == 8) {
            return UnpackBits8(packed, length);
        }
        return UnpackBitsN(packed, n, length);
    }

    public static int[] UnpackBitsN(byte[] packed, int n, int length) {
        // Gives length * 8 / n values, e.g. 3 bytes at 3 bits give 8.
        int[] unpacked = new int[length * 8 / n];
        int mask = ((1 << n) - 1);
        int i = 0, temp = 0;
        int shift = 0;
        for (int k = bIndex; k < bIndex + length; k++) {
            temp |= packed[k] << shift;
            shift += 8;
            while (shift >= n) {
                unpacked[i] = (temp & mask);
                i = i + 1;
                temp >>= n;
                shift -= n;
            }
        }
        bIndex += length;
        return unpacked;
    }

    public static int[] UnpackBits1(byte[] packed, int length) {
        int[] unpacked = new int[length * 8];
        int i = 0;
        byte temp = 0;
        for (int j = bIndex; j < bIndex + length; j++) {
            temp = packed[j];
            unpacked[i++] = (temp &   1) >> 0;
            unpacked[i++] = (temp &   2) >> 1;
            unpacked[i++] = (temp &   4) >> 2;
            unpacked[i++] = (temp &   8) >> 3;
            unpacked[i++] = (temp &  16) >> 4;
            unpacked[i++] = (temp &  32) >> 5;
            unpacked[i++] = (temp &  64) >> 6;
            unpacked[i++] = (temp & 128) >> 7;
        }
        bIndex += length;
        return unpacked;
    }

    public static int[] UnpackBits2(byte[] packed, int length) {
        int[] unpacked = new int[length * 4];
        int i = 0;
        byte temp = 0;
        for (int j = bIndex; j < bIndex + length; j++) {
            temp = packed[j];
            unpacked[i++] = (temp &   3) >> 0;
            unpacked[i++] = (temp &  12) >> 2;
            unpacked[i++] = (temp &  48) >> 4;
            unpacked[i++] = (temp & 192) >> 6;
        }
        bIndex += length;
        return unpacked;
    }

    public static int[] UnpackBits4(byte[] packed, int length) {
        int[] unpacked = new int[length * 2];

        int i = 0;
        byte temp = 0;
        for (int j = bIndex; j < bIndex + length; j++) {
            temp = packed[j];
            unpacked[i++] = (temp &  15) >> 0;
            unpacked[i++] = (temp & 240) >> 4;
        }
        bIndex += length;
        return unpacked;
    }

    public static int[] UnpackBits8(byte[] packed, int length) {
        int[] unpacked = new int[length];

        int i = 0;
        for (int j = bIndex; j < bIndex + length; j++) {
            unpacked[i++] = packed[j];
        }
        bIndex += length;
        return unpacked;
    }

    #endregion

}
