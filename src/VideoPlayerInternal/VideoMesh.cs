/*
 * Builds the mesh and materials for a video surface: a video part, an optional keyframe part over
 * the same area, and an optional border frame around it, each a separate submesh with its own
 * material. The constructor decides which parts exist from the border thickness and keyframe
 * texture, sets the materials and builds the geometry; the Size and BorderThickness setters
 * rebuild the geometry in place. The constructor, GetPartIndex and Generate all use the order
 * video, keyframe, border, so submesh i is drawn with material i.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VideoPlayerInternal
{
    public class VideoMesh
    {
        public enum Part { Video, KeyFrame, Border, Total };

        private readonly static Shader SHADER_UNLIT_TINTED = Shader.Find("Unlit/Tinted Transparent");
        private readonly static Shader SHADER_UNLIT_ALPHA = Shader.Find("Unlit/Alpha Transparent");
        private readonly static Shader SHADER_CHROMA_KEY = Shader.Find("galdarix/ChromaKey");

        /// <summary>
        /// Indexed by Part: Video gets the chroma-key shader, KeyFrame the alpha shader and Border
        /// the tinted one, so this order must stay in step with the enum.
        /// </summary>
        private readonly static Shader[] SHADERS = { SHADER_CHROMA_KEY, SHADER_UNLIT_ALPHA, SHADER_UNLIT_TINTED };

        private static Color32[] DEFAULT_BORDER_COLORS = { new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255) };

        /// <summary>
        /// Corners are ordered as the vertices built below: bottom-left, top-left, top-right,
        /// bottom-right. UV_VIDEO maps them to (1,0), (1,1), (0,1), (0,0); UV_VIDEO_FLIP also
        /// inverts v, giving (1,1), (1,0), (0,0), (0,1).
        /// </summary>
        private readonly static Vector2[] UV_VIDEO = { Vector2.right, Vector2.one, Vector2.up, Vector2.zero };
        private readonly static Vector2[] UV_VIDEO_FLIP = { Vector2.one, Vector2.right, Vector2.zero, Vector2.up };

        /// <summary>
        /// Two triangles over the four corners, sharing the diagonal from corner 0 to corner 2.
        /// </summary>
        private readonly static int[] TRIANGLES_VIDEO = { 0, 2, 1, 0, 3, 2 };

        /// <summary>
        /// The fraction of the full size taken by the frame: 0.1 leaves an inner area of 90% in
        /// each dimension.
        /// </summary>
        private float borderThickness;
        /// <summary>
        /// Both flags are fixed at construction, and the submesh count depends on them; changing
        /// BorderThickness later reshapes the parts but never adds or removes one.
        /// </summary>
        private bool border;
        private bool keyframe;
        private Vector3 position = Vector3.zero;
        private Vector3 size = Vector3.zero;
        /// <summary>
        /// This one Mesh is handed out through the constructor's out parameter and refilled by
        /// every Generate call.
        /// </summary>
        private Mesh mesh = new Mesh();

        public VideoMesh(Vector2 position, Vector3 size, float borderThickness, Renderer renderer, Texture2D keyFrameTexture, Color borderColor, Color chromaSettings, float threshold, float smoothing, out Mesh mesh)
        {
            this.position = position;
            this.size = size;
            this.borderThickness = borderThickness;

            mesh = this.mesh;

            border = borderThickness > 0.0f;
            keyframe = keyFrameTexture != null;

            // One submesh for the video plus one for each optional part, so between 1 and 3; the
            // material array is sized to match.
            int submeshAmount = 1;
            if (border)
                submeshAmount += 1;
            if (keyframe)
                submeshAmount += 1;

            this.mesh.subMeshCount = submeshAmount;
            // Renderer.materials hands out a copy: the parts are filled in here and set on the renderer at once.
            Material[] materials = new Material[submeshAmount];

            int index = 0;
            // A positive threshold selects the chroma-key shader with its key color, threshold and
            // smoothing; otherwise the video uses the same alpha shader as the keyframe.
            if (threshold > 0.0f)
            {
                  materials[index] = new Material(SHADERS[(int)Part.Video]);
                materials[index].shader = SHADERS[(int)Part.Video];
                materials[index].SetColor("_ChromaKey", chromaSettings);
                materials[index].SetFloat("_Threshold", threshold);
                materials[index].SetFloat("_Smoothing", smoothing);
            }
            else
            {
                materials[index] = new Material(SHADERS[(int)Part.KeyFrame]);
                materials[index].shader = SHADERS[(int)Part.KeyFrame];
            }

            // The video starts with _Alpha 0 and the keyframe with 1; VideoExperienceFactory
            // passes both materials on to VideoPlayer.
            materials[index].SetFloat("_Alpha", 0.0f);
            materials[index].name = Part.Video.ToString();
            index++;

            if (keyframe)
            {
                materials[index] = new Material(SHADERS[(int)Part.KeyFrame]);
                materials[index].shader = SHADERS[(int)Part.KeyFrame];
                materials[index].name = Part.KeyFrame.ToString();
                materials[index].SetTexture("_MainTex", keyFrameTexture);
                materials[index].SetFloat("_Alpha", 1.0f);
                index++;
            }

            if (border)
            {
                materials[index] = new Material(SHADERS[(int)Part.Border]);
                materials[index].shader = SHADERS[(int)Part.Border];

                // All four pixels are white, so every border UV samples white and the frame's
                // color is set through _Color.
                Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, true);
                texture.SetPixels32(DEFAULT_BORDER_COLORS);
                texture.Apply();

                materials[index].SetTexture("_MainTex", texture);
                materials[index].SetColor("_Color", borderColor);
                materials[index].name = Part.Border.ToString();
                index++;
            }
            renderer.materials = materials;

            Generate();
        }

        /// <summary>
        /// Follows the order the materials and submeshes are filled in: video is always 0, keyframe
        /// is 1 when present, and border comes after whichever part precedes it, giving 1 or 2. An
        /// absent part or Total gives -1.
        /// </summary>
        public int GetPartIndex(Part part)
        {
            switch (part)
            {
                case Part.Video:
                    return 0;
                case Part.KeyFrame:
                    return keyframe ? 1 : -1;
                case Part.Border:
                    return border ? (keyframe ? 2 : 1) : -1;
                default:
                    break;
            }

            return -1;
        }

        public Vector3 Size
        {
            get { return size; }
            set
            {
                // An exact comparison, as in BorderThickness: assigning the same value skips the
                // rebuild.
                if (size != value)
                {
                    size = value;
                    Generate();
                }
            }
        }

        public float BorderThickness
        {
            get { return borderThickness; }
            set
            {
                if (borderThickness != value)
                {
                    borderThickness = value;
                    Generate();
                }
            }
        }

        /// <summary>
        /// Rebuilds all vertices, UVs and per-submesh triangles from scratch in the same part order
        /// as the materials; each view area adds 4 vertices and the border adds 16.
        /// </summary>
        private void Generate()
        {
            List<Vector3> newVertices = new List<Vector3>();
            List<Vector2> newUV = new List<Vector2>();

            int submeshAmount = 1;
            if (border)
                submeshAmount += 1;
            if (keyframe)
                submeshAmount += 1;

            List<int>[] newTriangles = new List<int>[submeshAmount];
            for (int i = 0; i < newTriangles.Length; i++)
            {
                newTriangles[i] = new List<int>();
            }

            int currentPass = 0;

            GenerateMeshForViewArea(newVertices, newUV, newTriangles[currentPass], true);
            currentPass++;

            if (keyframe)
            {
                GenerateMeshForViewArea(newVertices, newUV, newTriangles[currentPass], false);
                currentPass++;
            }

            if (border)
            {
                GenerateBorder(newVertices, newUV, newTriangles[currentPass]);
                currentPass++;
            }

            // Vertices and UVs are set before SetTriangles, which checks the indices against the
            // current vertex array.
            mesh.vertices = newVertices.ToArray();
            mesh.uv = newUV.ToArray();
            
            for (int i = 0; i < newTriangles.Length; i++)
            {
                mesh.SetTriangles(newTriangles[i].ToArray(), i);
            }
        }

        /// <summary>
        /// Adds the inner quad, centered on position and shrunk by the border: with size 2 by 1 and
        /// thickness 0.1 it spans (-0.9, -0.45) to (0.9, 0.45). Indices are offset by the vertices
        /// already present, so all parts share one vertex list; flipUV picks the v-inverted UVs,
        /// which only the video part uses.
        /// </summary>
        private void GenerateMeshForViewArea(List<Vector3> vertices, List<Vector2> uv, List<int> triangles, bool flipUV)
        {
            int index = vertices.Count;

            float adjustedBorderThickness = 1.0f - borderThickness;

            Vector2 halfAdjustedBorderSize = new Vector2(size.x * 0.5f * adjustedBorderThickness, size.y * 0.5f * adjustedBorderThickness);
            Vector3 innerBottomLeft = new Vector3(position.x - halfAdjustedBorderSize.x, position.y - halfAdjustedBorderSize.y, 0.0f);

            vertices.Add(innerBottomLeft);
            vertices.Add(innerBottomLeft + Vector3.up * size.y * adjustedBorderThickness);
            vertices.Add(innerBottomLeft + size * adjustedBorderThickness);
            vertices.Add(innerBottomLeft + Vector3.right * size.x * adjustedBorderThickness);

            uv.AddRange(flipUV ? UV_VIDEO_FLIP : UV_VIDEO);

            for (int i = 0; i < TRIANGLES_VIDEO.Length; i++)
            {
                triangles.Add(index + TRIANGLES_VIDEO[i]);
            }
        }

        /// <summary>
        /// Builds the frame as four quads between the outer edge and the inner area, half the
        /// thickness on each side: with size 2 by 1 and thickness 0.1, the left strip runs from x
        /// -1 to -0.9 over the full height and the top strip from y 0.45 to 0.5 over x -0.9 to 0.9.
        /// </summary>
        private void GenerateBorder(List<Vector3> vertices, List<Vector2> uv, List<int> triangles)
        {
            Vector3 bottomLeft = new Vector3(position.x - size.x * 0.5f, position.y - size.y * 0.5f, 0.0f);
            Vector3[] outerCorners = { bottomLeft, bottomLeft + Vector3.up * size.y, bottomLeft + size, bottomLeft + Vector3.right * size.x };

            float adjustedBorderThickness = 1.0f - borderThickness;

            Vector2 halfAdjustedBorderSize = new Vector2(size.x * 0.5f * adjustedBorderThickness, size.y * 0.5f * adjustedBorderThickness);
            Vector3 innerBottomLeft = new Vector3(position.x - halfAdjustedBorderSize.x, position.y - halfAdjustedBorderSize.y, 0.0f);
            Vector3[] innerCorners = { innerBottomLeft, innerBottomLeft + Vector3.up * size.y * adjustedBorderThickness, innerBottomLeft + size * adjustedBorderThickness, innerBottomLeft + Vector3.right * size.x * adjustedBorderThickness};

            // The middle columns line up with the inner area's x edges, so the side strips take
            // the corners and the top and bottom strips fit between them without overlap.
            Vector3 middleLeft = bottomLeft + Vector3.right * size.x * borderThickness * 0.5f;
            Vector3[] middleCorners = { middleLeft, middleLeft + Vector3.up * size.y, middleLeft + new Vector3(size.x * adjustedBorderThickness, size.y, 0.0f), middleLeft + Vector3.right * size.x * adjustedBorderThickness };

            // left
            {
                // Each strip lists its corners as bottom-left, top-left, top-right, bottom-right,
                // matching the view area, so TRIANGLES_VIDEO gives every quad the same winding.
                int index = vertices.Count;

                vertices.Add(outerCorners[0]);
                vertices.Add(outerCorners[1]);
                vertices.Add(middleCorners[1]);
                vertices.Add(middleCorners[0]);

                uv.Add(Vector2.right);
                uv.Add(Vector2.one);
                uv.Add(Vector2.one - Vector2.right * borderThickness);
                uv.Add(Vector2.right - Vector2.right * borderThickness);

                for (int i = 0; i < TRIANGLES_VIDEO.Length; i++)
                {
                    triangles.Add(index + TRIANGLES_VIDEO[i]);
                } 
            }

            // right
            {
                int index = vertices.Count;

                vertices.Add(middleCorners[3]);
                vertices.Add(middleCorners[2]);
                vertices.Add(outerCorners[2]);
                vertices.Add(outerCorners[3]);

                uv.Add(Vector2.right * borderThickness);
                uv.Add(new Vector2(borderThickness, 1.0f));
                uv.Add(Vector2.up);
                uv.Add(Vector2.zero);

                for (int i = 0; i < TRIANGLES_VIDEO.Length; i++)
                {
                    triangles.Add(index + TRIANGLES_VIDEO[i]);
                } 
            }

            // top
            {
                int index = vertices.Count;

                vertices.Add(innerCorners[1]);
                vertices.Add(middleCorners[1]);
                vertices.Add(middleCorners[2]);
                vertices.Add(innerCorners[2]);

                uv.Add(new Vector2(1.0f - borderThickness, 1.0f - borderThickness));
                uv.Add(new Vector2(1.0f - borderThickness, 1.0f));
                uv.Add(new Vector2(borderThickness, 1.0f));
                uv.Add(new Vector2(borderThickness, 1.0f - borderThickness));

                for (int i = 0; i < TRIANGLES_VIDEO.Length; i++)
                {
                    triangles.Add(index + TRIANGLES_VIDEO[i]);
                } 
            }

            // bottom
            {
                int index = vertices.Count;

                vertices.Add(middleCorners[0]);
                vertices.Add(innerCorners[0]);
                vertices.Add(innerCorners[3]);
                vertices.Add(middleCorners[3]);

                uv.Add(new Vector2(1.0f - borderThickness, 0.0f));
                uv.Add(new Vector2(1.0f - borderThickness, 1.0f - borderThickness));
                uv.Add(new Vector2(borderThickness, 1.0f - borderThickness));
                uv.Add(new Vector2(borderThickness, 0.0f));

                for (int i = 0; i < TRIANGLES_VIDEO.Length; i++)
                {
                    triangles.Add(index + TRIANGLES_VIDEO[i]);
                }
            }
        }
    }
}
