/*
 * Activates the rug object and sizes it from the selection's bounds. Its material arrives later,
 * through a callback from the treatment cache. Transparency requests are applied to every material
 * on the renderer and always reported as handled.
 */
using UnityEngine;
using IO.Swagger.Model;

class AreaRugController : BaseGeometryController
{
    public override void Init(RoomObjectSelection roomObjectSelection, AssetBundle source, float initialRotation)
    {
        this.gameObject.SetActive(true);

        // Bounds are divided by 100 and then by 10, so bounds of 200 cm on an axis give a local
        // scale of 0.2.
        this.transform.localScale = roomObjectSelection.GeometryDefinition.BoundsInCm.ToVector3() / 100f / 10f;

        Singleton<ProjectEditor>.Instance.TreatmentApplicationCache.MaterialForRoomObjectSelection(roomObjectSelection,
            proceduralMaterial =>
            {
                // Unity compares a destroyed component equal to null, so the callback stops if the
                // rug was destroyed before the material was delivered.
                if (this == null)
                {
                    return;
                }

                this.GetComponent<Renderer>().material = proceduralMaterial;
            });
    }

    public override bool HandleTransparencyRequest(float alpha)
    {
        foreach (var material in this.GetComponent<Renderer>().materials)
        {
            material.SetSemiTransparent(alpha);
        }
        return true;
    }
}
