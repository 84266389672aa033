/*
 * Bends TextMeshPro text into an arc every frame, in edit mode too: it regenerates the mesh, lifts
 * each visible glyph's four vertices by a curve value sampled at the glyph's position across the
 * text bounds, and writes the vertices back to every sub-mesh.
 */
using UnityEngine;
using TMPro;

[ExecuteAlways]

public class ArcText : MonoBehaviour
{
    public TMP_Text textMeshPro;
    public AnimationCurve vertexCurve = new AnimationCurve(
        new Keyframe(0, 0),
        new Keyframe(0.25f, 0.5f),
        new Keyframe(0.5f, 1),
        new Keyframe(0.75f, 0.5f),
        new Keyframe(1, 0)
    );
    public float curveScale = 10f;

    void Update()
    {
        if (textMeshPro == null) return;

        // Regenerating first discards last frame's offsets, so they never pile up from one frame
        // to the next.
        textMeshPro.ForceMeshUpdate();
        TMP_TextInfo textInfo = textMeshPro.textInfo;

        for (int i = 0; i < textInfo.characterCount; i++)
        {
            if (!textInfo.characterInfo[i].isVisible) continue;

            int vertexIndex = textInfo.characterInfo[i].vertexIndex;
            int materialIndex = textInfo.characterInfo[i].materialReferenceIndex;

            Vector3[] vertices = textInfo.meshInfo[materialIndex].vertices;

            float midPointX = ((vertices[vertexIndex + 0] + vertices[vertexIndex + 2]) / 2f).x;
            // With bounds from -50 to 50, a glyph centred at 0 gives 0.5, so the default curve
            // lifts it by the full curveScale.
            float normalizedPosition = (midPointX - textMeshPro.bounds.min.x) / textMeshPro.bounds.size.x;

            float offsetY = vertexCurve.Evaluate(normalizedPosition) * curveScale;
            Vector3 offset = new Vector3(0, offsetY, 0);

            for (int j = 0; j < 4; j++)
            {
                vertices[vertexIndex + j] += offset;
            }
        }

        for (int i = 0; i < textInfo.meshInfo.Length; i++)
        {
            textInfo.meshInfo[i].mesh.vertices = textInfo.meshInfo[i].vertices;
            textMeshPro.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
        }
    }
}
