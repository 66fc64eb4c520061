/*
 * Pairs a texture and a flip flag with a degree range, so a rotation angle can be matched to the
 * texture whose bucket contains it.
 */
using UnityEngine;

public class TextureForRotation {
    public Texture2D texture;
    public bool flipped;
    public float bucketStart;
    public float bucketEnd;

    public TextureForRotation(Texture2D texture, bool flipped, float bucketStart, float bucketEnd) {
        this.texture = texture;
        this.flipped = flipped;
        this.bucketStart = bucketStart;
        this.bucketEnd = bucketEnd;
    }

    public bool DegreeFallsInBucket(float degree)
    {
        if (degree >= bucketStart && degree < bucketEnd)
        {
            return true;
        } else if (bucketStart > bucketEnd) // buckets that wrap around from 360 to 0 or visa versa
        {
            // A wrapping bucket such as 315 to 45 accepts 350 or 10, with both ends inclusive,
            // unlike the half-open normal case.
            if ((degree >= bucketStart && degree <= 360) || (degree >= 0 && degree <= bucketEnd))
            {
                return true;
            }
        }
        return false;
    }
}
