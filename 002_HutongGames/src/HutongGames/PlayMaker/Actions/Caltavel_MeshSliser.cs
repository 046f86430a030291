/*
 * Cuts the owner's quad mesh into polygonal pieces that radiate from a center point, each paired
 * with a silhouette copy. ArrayCreator picks border points on the unit square (given, predefined
 * or random) and orders them around the perimeter through F and P. Creator then turns each
 * consecutive pair plus the center into a fan mesh with a polygon collider. All coordinates are
 * 0..1 fractions of the mesh bounds, which OnEnter stores in min and max before either runs, since
 * vert reads them. Each piece gets a copy of a template FSM and a new material with the original
 * texture, and the original renderer is hidden.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Caltavel_UniAction")]
	public class Caltavel_MeshSliser : FsmStateAction
	{
        public FsmOwnerDefault fromGameObject;
        /// <summary>
        /// The PlayMakerFSM template on this object is copied onto every piece.
        /// </summary>
        public FsmGameObject GOWithFSMTemplate;
        /// <summary>
        /// Read in the same 0..1 space as the points: it is used directly as a UV and mapped into
        /// mesh space by vert.
        /// </summary>
        public FsmVector2 center;//обязательный
        public FsmVector2[] points = new FsmVector2[3];//массив точек; если задано меньше двух, используется предопределенный или случайный набор
        public FsmString NameStartForGO;
        /// <summary>
        /// Name of a GameObject variable in the template FSM; each piece's copy gets its own
        /// silhouette assigned there.
        /// </summary>
        public FsmString varName;
        /// <summary>
        /// Multiplies a piece's centre offset only when that offset is 1 or more on both axes; the
        /// silhouette instead uses NewPosKoefSiluet plus 0.1 in every case.
        /// </summary>
        public FsmFloat NewPosKoef;
        public FsmFloat NewPosKoefSiluet;
        public FsmInt completedVersion = 0;//при меньше чем двух точках: 1-4 - предопределенный набор, 0 - случайный из них, отрицательное - случайные точки
        public FsmBool OffSiluet;
        public FsmTexture AlphaMap;
        Vector2 zero = Vector2.zero;
        Vector2 up = Vector2.up;
        Vector2 one = Vector2.one;
        Vector2 right = Vector2.right;
        //точки, из которых конструируется фигура
        Vector2[] Points;
        //Границы Quad нашего объекта
        Vector2 min, max;
        private Texture tex;
        private Shader siluette;

        public override void OnEnter()
        {
            GameObject ObjToSlice = Fsm.GetOwnerDefaultTarget(fromGameObject);

            // Two holder objects at the sliced object's local origin with unit local scale group
            // the pieces and the silhouettes, so all silhouettes can be switched off together.
            GameObject MyParent = new GameObject();
            GameObject MySiluetParent = new GameObject();
            MyParent.name = NameStartForGO.Value + "Parent";
            MySiluetParent.name = NameStartForGO.Value + "Siluette_Parent";
            MyParent.transform.parent = ObjToSlice.transform;
            MySiluetParent.transform.parent = ObjToSlice.transform;
            MyParent.transform.localPosition = Vector3.zero;
            MySiluetParent.transform.localPosition = Vector3.zero;
            if (OffSiluet.Value == true) { MySiluetParent.SetActive(false); }

            MyParent.transform.localScale = Vector3.one;
            MySiluetParent.transform.localScale = Vector3.one;


            FsmTemplate fsmtemp = GOWithFSMTemplate.Value.GetComponent<PlayMakerFSM>().FsmTemplate;

            MeshFilter mf = ObjToSlice.GetComponent<MeshFilter>();

            tex = ObjToSlice.GetComponent<Renderer>().material.mainTexture;
            siluette = Shader.Find("BelderoUber/RGBA/TC/Blend: Alpha");

            // Bounds are in the mesh's local space, and only x and y are kept because the pieces
            // are built flat at z 0.
            Bounds b = mf.sharedMesh.bounds;
            min = b.min;
            max = b.max;
            //min - нижняя левая точка, наша нулевая точка
            //max - максимальная. 

            //Формируем массив точек
            ArrayCreator();

            //Формируем меши
            for (int i = 0; i < Points.Length; i++)
            {
                GameObject newMesh = new GameObject();
                newMesh.transform.parent = MyParent.transform;
                GameObject siluet = new GameObject();
                siluet.transform.parent = MySiluetParent.transform;
                newMesh.name = NameStartForGO.Value + (i + 1);
                // Pieces sit one unit toward negative z from the sliced object; silhouettes sit at
                // its position.
                newMesh.transform.position = ObjToSlice.transform.position + Vector3.back;
                PlayMakerFSM actPMF = newMesh.AddComponent<PlayMakerFSM>();
                actPMF.SetFsmTemplate(fsmtemp);
                actPMF.FsmVariables.GetFsmGameObject(varName.Value).Value = siluet;
                siluet.name = NameStartForGO.Value + (i + 1) + "_siluette";
                siluet.transform.position = ObjToSlice.transform.position;

                newMesh.AddComponent<MeshRenderer>();
                siluet.AddComponent<MeshRenderer>();

                Material mat = new Material(Shader.Find("BelderoUber/RGBA/TC/Blend: Alpha"));
                mat.mainTexture = ObjToSlice.GetComponent<Renderer>().material.mainTexture;
                newMesh.GetComponent<Renderer>().material = mat;
                newMesh.GetComponent<Renderer>().receiveShadows = false;
                newMesh.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                Material newMat = new Material(siluette);
                newMat.mainTexture = ObjToSlice.GetComponent<Renderer>().material.mainTexture;
                siluet.GetComponent<Renderer>().material = newMat;
                // Point i and the next one, with the last wrapping back to the first, bound one
                // slice, so N points yield N pieces that together cover the square.
                Creator(Points[i], Points[(i + 1) % Points.Length], center.Value, newMesh, siluet);
            }
            ObjToSlice.GetComponent<Renderer>().enabled = false;
            Finish();
        }

        //меньше двух точек - берем предопределенный набор по completedVersion (0 - случайный из них) или случайные точки при отрицательном значении.
        //Иначе - многоугольник из заданных точек
        public void ArrayCreator()
        {
            // Only the array length is tested. With fewer than two entries completedVersion picks
            // the shape, e.g. 2 gives the side midpoints (0,0.5), (0.5,1), (1,0.5), (0.5,0), so
            // each piece holds one corner.
            if (points.Length < 2)
            {
                //формируем случайные точки
                int valueConst = completedVersion.Value;
                // Zero draws one of the four predefined sets; the integer Random.Range excludes
                // its upper bound 5.
                if (valueConst == 0) valueConst = Random.Range(1, 5);
                if (valueConst > 0)
                {
                    switch (valueConst)
                    {
                        case 1:
                            Points = new Vector2[] { zero, up, one, right };
                            break;
                        case 2:
                            Points = new Vector2[] { up / 2, new Vector2(0.5f, 1f), new Vector2(1, 0.5f), right / 2 };
                            break;
                        case 3:
                            Points = new Vector2[] { up / 1.33f, new Vector2(0.75f, 1f), new Vector2(1, 0.75f), right / 1.33f };
                            break;
                        case 4:
                            Points = new Vector2[] { up / 3, new Vector2(0.33f, 1f), new Vector2(1, 0.33f), right / 3 };
                            break;
                    }
                }
                else
                {
                    // Draws four perimeter positions, each 0.65 to 1.2 beyond the previous one,
                    // and redraws until the last is at most 4, so all lie on the border in
                    // increasing order; e.g. 0.8, 1.7, 2.6, 3.5 become (0,0.8), (0.7,1), (1,0.4),
                    // (0.5,0).
                    float p1 = 0, p2 = 0, p3 = 0, p4 = 5;
                    while (p4 > 4)
                    {
                        p1 = Random.Range(0.65f, 1.2f);
                        p2 = p1 + Random.Range(0.65f, 1.2f);
                        p3 = p2 + Random.Range(0.65f, 1.2f);
                        p4 = p3 + Random.Range(0.65f, 1.2f);
                    }
                    Points = new Vector2[] { P(p1), P(p2), P(p3), P(p4) };

                }
            }
            else
            {
                // Given points are expected on the unit square's border; F maps any other point to
                // 0, the bottom-left corner.
                Points = new Vector2[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    Points[i] = points[i].Value;
                }
            }

            // Sorting by perimeter position puts the points in clockwise order from the
            // bottom-left corner, so consecutive pairs form adjacent slices.
            float[] func = new float[Points.Length];
            // Приравниваем точки к прямым. 
            for (int i = 0; i < func.Length; i++)
            {
                func[i] = F(Points[i]);
            }

            // Сортируем прямые
            for (int i = 0; i < func.Length - 1; i++)
            {
                for (int j = 0; j < func.Length - 1 - i; j++)
                {
                    if (func[j] > func[j + 1])
                    {
                        float temp = func[j];
                        func[j] = func[j + 1];
                        func[j + 1] = temp;
                    }
                }
            }

            // Приравниваем прямые обратно к точкам
            for (int i = 0; i < func.Length; i++)
            {
                Points[i] = P(func[i]);
            }
        }


        //Переводим точки в значения прямых
        public float F(Vector2 point)
        {
            // Maps a border point to a distance along the border: left side 0..1 going up, top
            // 1..2 going right, right side 2..3 going down, bottom 3..4 going left; e.g. (0.5,1)
            // gives 1.5 and (1,0.25) gives 2.75.
            if (point == Vector2.zero) return 0;
            if (point == Vector2.one) return 2;
            if (point == Vector2.up) return 1;
            if (point == Vector2.right) return 3;

            if (point.x == 0) return point.y;
            if (point.x == 1) return 3 - point.y;
            if (point.y == 0) return 4 - point.x;
            if (point.y == 1) return 1 + point.x;
            else return 0;
        }

        //переводим прямые обратно в точки
        public Vector2 P(float f)
        {
            //костыль - сначала нормализуем точки при помощи 4 и -4
            for (; f > 4; f -= 4) ;
            // Together with the loop above, this wraps f into 0..4, so 4.5 becomes 0.5 and -0.5
            // becomes 3.5; exactly 4 stays 4 and lands on (0,0) through the last branch.
            for (; f < 0; f += 4) ;

            //точка на...
            if (f < 1)//левой стороне
            {
                return new Vector2(0, f);
            }
            else if (f < 2)
            {
                return new Vector2(f - 1, 1);
            }
            else if (f < 3)
            {
                return new Vector2(1, 3 - f);
            }
            else
            {
                return new Vector2(4 - f, 0);
            }
        }

        //функция быстрого создания вершин
        private Vector3 vert(Vector2 point)
        {
            // Scales a 0..1 point into the mesh's local bounds; e.g. with min (-0.5,-0.5) and max
            // (0.5,0.5), (0.25,1) maps to (-0.25,0.5,0).
            Vector2 boundsPoint = new Vector2(min.x + (max - min).x * point.x, min.y + (max - min).y * point.y);
            return new Vector3(boundsPoint.x, boundsPoint.y, 0);
        }

        /// <summary>
        /// Builds one slice as a triangle fan from the center through point one, any square corners
        /// passed on the way, to point two. It then recentres the mesh, positions the piece and
        /// silhouette objects, and gives both the same mesh.
        /// </summary>
        public void Creator(Vector2 one, Vector2 two, Vector2 center, GameObject go, GameObject sil)
        {
            Vector3[] vertices;
            Vector2[] uv;
            int[] triangles;

            float f1 = F(one), f2 = F(two);
            // The integer part of a perimeter position is its side index, so diffF counts sides
            // crossed. The wrapping last slice gives a negative value, e.g. 3.5 to 0.8 is -3,
            // which is handled as one crossing and adds the corner P(0) = (0,0).
            int diffF = (int)f2 - (int)f1;
            //Вспомогательные переменные
            float r;
            Vector2 n;
            float r1;
            Vector2 n1;
            float r2;
            Vector2 n2;

            //здесь происходит формирование многоугольника
            if (diffF == 0)
            {
                // Both ends lie on one side, so the slice is a single triangle; uv reuses the 0..1
                // coordinates, so each piece shows its own part of the original texture.
                uv = new Vector2[] { center, one, two };
                vertices = new Vector3[] { vert(center), vert(one), vert(two) };
                triangles = new int[] { 0, 1, 2 };
            }
            else if (diffF == 1 || diffF == -3)
            {
                r = (int)F(two); n = P(r);
                uv = new Vector2[] { center, one, n, two };
                vertices = new Vector3[] { vert(center), vert(one), vert(n), vert(two) };
                triangles = new int[] { 0, 1, 2, 0, 2, 3 };
            }
            else if (diffF == 2 || diffF == -2)
            {
                // Two corners: the start of the side after one's side and the start of two's side;
                // e.g. 0.5 to 2.5 adds (0,1) and (1,1).
                r1 = (int)F(one) + 1; n1 = P(r1);
                r2 = (int)F(two); n2 = P(r2);
                uv = new Vector2[] { center, one, n1, n2, two };
                vertices = new Vector3[] { vert(center), vert(one), vert(n1), vert(n2), vert(two) };
                triangles = new int[] { 0, 1, 2, 0, 2, 3, 0, 3, 4 };
            }
            else
            {
                // Three corners (diffF 3 or -1); e.g. 1.5 to 0.5 across the wrap adds P(2), P(3)
                // and P(0), that is (1,1), (1,0) and (0,0).
                r1 = (int)F(one) + 1; n1 = P(r1);
                r2 = (int)F(one) + 2; n2 = P(r2);
                Vector2 n3 = P((int)F(two));
                uv = new Vector2[] { center, one, n1, n2, n3, two };
                vertices = new Vector3[] { vert(center), vert(one), vert(n1), vert(n2), vert(n3), vert(two) };
                triangles = new int[] { 0, 1, 2, 0, 2, 3, 0, 3, 4, 0, 4, 5 };
            }

            //Нормализуем точки - сдвигаем на позицию плоскости, или на 30 метров, если точка внутри плоскости слишком близко к углу
            float maxX = vertices[0].x;
            float minX = vertices[0].x;
            float maxY = vertices[0].y;
            float minY = vertices[0].y;
            for (int i = 0; i < vertices.Length; i++)
            {
                if (minX > vertices[i].x) minX = vertices[i].x;
                if (maxX < vertices[i].x) maxX = vertices[i].x;
                if (minY > vertices[i].y) minY = vertices[i].y;
                if (maxY < vertices[i].y) maxY = vertices[i].y;
            }

            //new position
            float newX = (maxX + minX) / 2;
            float newY = (maxY + minY) / 2;
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] -= new Vector3(newX, newY, 0);
            }
            // Below 1 on either axis, each matching test adds its own offset, so more than one can
            // apply; e.g. newX 0.4 and newY -0.3 match the first and last tests and move the piece
            // by (0.4,-30.3) plus (30.4,-0.3).
            if (newX < 1 || newY < 1)
            {
                if (newX < 1 && newY < 0)
                {
                    go.transform.position += new Vector3(newX, newY - 30, 0);
                }
                if (newY > 0)
                {
                    go.transform.position += new Vector3(newX, newY + 30, 0);
                }
                if (newY < 1 &&newX < 0)
                {
                    go.transform.position += new Vector3(newX - 30, newY, 0);

                }
                if (newX > 0)
                {
                    go.transform.position += new Vector3(newX + 30, newY, 0);

                }
            }
            else
            {
                go.transform.position += new Vector3(newX * NewPosKoef.Value, newY * NewPosKoef.Value, 0);
            }
            // The silhouette shifts by its own factor plus 0.1, whichever branch ran above.
            sil.transform.position += new Vector3(newX * (NewPosKoefSiluet.Value + 0.1f), newY * (NewPosKoefSiluet.Value + 0.1f), 0);

            Mesh mesh = new Mesh();
            // Named after the last character of the piece name, so piece 12 gets a mesh named 2.
            mesh.name = "" + go.name[go.name.Length - 1];

            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            MeshFilter mf = go.AddComponent<MeshFilter>();
            MeshFilter smf = sil.AddComponent<MeshFilter>();
            mf.mesh = mesh;
            smf.mesh = mesh;
            // The collider outline follows the fan vertex order (center, one, corners, two), which
            // traces the slice boundary; the Vector3 to Vector2 conversion drops z.
            PolygonCollider2D p2d = go.AddComponent<PolygonCollider2D>();
            Vector2[] p2dv = new Vector2[vertices.Length];
            for (int i = 0; i < p2dv.Length; i++)
            {
                p2dv[i] = vertices[i];
            }
            p2d.points = p2dv;
        }
    }
}
