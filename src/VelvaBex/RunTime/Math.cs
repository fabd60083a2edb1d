using UnityEngine;

namespace VelvaBex.RunTime
{
    /// <summary>
    /// Angle helpers, in degrees.
    /// </summary>
    public static class Math
    {
        /// <summary>
        /// The angle of dir (-180 to 180) seen from a body facing faceDir: facing left mirrors x,
        /// so straight ahead is 0 either way.
        /// </summary>
        public static float GetDegAngle(Vector3 dir, float faceDir)
        {
            return Mathf.Atan2(dir.y, dir.x * faceDir) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// The z rotation that points a sprite along angle once its x scale is mirrored for a move
        /// to the left (dirX &lt; 0); to the right the angle is kept.
        /// </summary>
        public static float FlipAngle(float angle, float dirX)
        {
            if (dirX >= 0)
            {
                return angle;
            }

            return Mathf.DeltaAngle(0f, angle - 180f);
        }

        /// <summary>
        /// Whether angle lies in the sector of width sectorAngle centred on centerAngle.
        /// </summary>
        public static bool IsAngleInSector(float angle, float centerAngle, float sectorAngle)
        {
            return Mathf.Abs(Mathf.DeltaAngle(centerAngle, angle)) <= sectorAngle * 0.5f;
        }
    }
}
