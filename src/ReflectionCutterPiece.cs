/*
 * Shows a texture in a UI RawImage and on its material, destroying the previously held texture
 * whenever a new one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReflectionCutterPiece : MonoBehaviour
{
    public RawImage Output;

    protected Texture2D texture;
    public Texture2D Texture
    {
        get
        {
            return this.texture;
        }

        set
        {
            if (this.texture != null)
            {
                Object.Destroy(this.texture);

                this.texture = null;
            }

            this.texture = value;

            this.Output.texture = this.texture;
            this.Output.material.mainTexture = this.texture;
        }
    }
}
