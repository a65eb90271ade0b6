using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class Utils
{
    #region 2D Computing
    //Return a angle between 2 3d position projected into 2d places
    public static float Angle2D(Vector3 from, Vector3 to)
    {
        return Angle2D(new Vector2(from.x, from.z), new Vector2(to.x, to.z));
    }

    //Return a angle between 2 3d position projected into 2d places
    public static float Angle2D(Vector2 from, Vector3 to)
    {
        return Angle2D(from, new Vector2(to.x, to.z));
    }

    //Return a angle between 2 3d position projected into 2d places
    public static float Angle2D(Vector3 from, Vector2 to)
    {
        return Angle2D(new Vector2(from.x, from.z), to);
    }

    //Return a angle between 2 3d position projected into 2d places
    public static float Angle2D(Vector2 from, Vector2 to)
    {
        // Treats both inputs as vectors from the origin, not as positions. The result is 0 to 180
        // degrees in the x/z plane, with y dropped.
        return Vector2.Angle(from, to);
    }

    //Return a signedangle between 2 3d position projected into 2d places
    public static float SignedAngle2D(Vector3 from, Vector3 to)
    {
        return SignedAngle2D(new Vector2(from.x, from.z), new Vector2(to.x, to.z));
    }

    //Return a signedangle between 2 3d position projected into 2d places
    public static float SignedAngle2D(Vector2 from, Vector3 to)
    {
        return SignedAngle2D(from, new Vector2(to.x, to.z));
    }

    //Return a signedangle between 2 3d position projected into 2d places
    public static float SignedAngle2D(Vector3 from, Vector2 to)
    {
        return SignedAngle2D(new Vector2(from.x, from.z), to);
    }

    //Return a signedangle between 2 3d position projected into 2d places
    public static float SignedAngle2D(Vector2 from, Vector2 to)
    {
        // Result is -180 to 180, positive for counterclockwise in the projected plane.
        return Vector2.SignedAngle(from, to);
    }
    
    //Return a distance between 2 3d position projected into 2d places
    public static float Distance2D(Vector3 from, Vector3 to)
    {
        return Vector2.Distance(new Vector2(from.x, from.z), new Vector2(to.x, to.z));
    }

    //Return a vector 2d from the vector 3d
    public static Vector2 To2D(Vector3 vec3D)
    {
        return new Vector2(vec3D.x, vec3D.z);
    }

    //Return a vector 3d from the vector 2d
    public static Vector3 To3D(Vector2 vec2D)
    {
        return new Vector3(vec2D.x, 0f, vec2D.y);
    }

    //Return the direction snapped on the angle step
    public static Vector3 GetStepDirection(Vector3 forward, float angleStep)
    {
        return GetStepDirection(To2D(forward), angleStep);
    }

    //Return the direction snapped on the angle step
    public static Vector3 GetStepDirection(Vector2 forward, float angleStep)
    {
        // Adding half a step and then truncating rounds to the nearest step. E.g. step 90 and
        // angle 50 gives 95, then 1 step, so 90.
        float newAngle = SignedAngle2D(Vector3.forward, forward) + (angleStep * 0.5f);
        // Wraps negative angles to 0-360 so the int cast truncates the right way.
        if (newAngle < 0)
        {
            newAngle += 360;
        }

        // Returns a unit vector in the x/z plane with y 0.
        return To3D(Quaternion.Euler(new Vector3(0f, 0f, (int)(newAngle / angleStep) * angleStep)) * Vector2.up);
    }

    //Return a vector 2d snapped on the compass angle
    public static Vector2 SnapOnAngle(Vector2 direction)
    {
        float angle = Vector2.SignedAngle(Vector2.up, direction);
        if (angle < 0f)
        {
            angle += 360f;
        }

        // Within each 45 degree sector, the first and last 11.25 degrees snap to the sector edges,
        // and the middle band is stretched over the whole sector. E.g. 100 gives 90, 130 gives
        // 135, and 112.5 is unchanged. Magnitude is kept.
        angle = (Mathf.Clamp(angle % 45f - 11.25f, 0f, 22.5f) * 2f + (int)(angle / 45f) * 45);
        return Quaternion.Euler(new Vector3(0f, 0f, angle)) * Vector2.up * direction.magnitude;
    }
    #endregion

    #region 3D Computing

    //Return true if the player can see this entity
    public static bool IsSeen(Vector3 worldPosition, Vector3 screenPosition, Camera mainCamera)
    {
        // The bounds are strict, so edge pixels count as unseen. The angle test rejects points
        // behind the camera, which WorldToScreenPoint can still map inside the screen.
        return screenPosition.x > 0 &&
               screenPosition.y > 0 &&
               screenPosition.x < Screen.width &&
               screenPosition.y < Screen.height &&
               Vector3.Angle(mainCamera.transform.forward, worldPosition - mainCamera.transform.position) <= 90f;
    }

    //Return true if the player can see this entity
    public static bool IsSeen(Vector3 worldPosition)
    {
        // Requires a live GameController with a camera.
        Camera camera = GameController.GetInstance().GetCameraController().GetCamera();
        Vector3 screenPosition = camera.WorldToScreenPoint(worldPosition);

        return IsSeen(worldPosition, screenPosition, camera);
    }
    
    #endregion

    #region System

    //Return a string MD5 from the original string
    public static string GetMD5Hash(string input)
    {
        using (MD5 md5Hash = MD5.Create())
        {
            // Non-ASCII characters all encode to '?', so inputs differing only in them hash the
            // same. The output is 32 uppercase hex characters.
            byte[] data = md5Hash.ComputeHash(Encoding.ASCII.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("X2"));
            }

            return sBuilder.ToString();
        }
    }
    #endregion

    #region GameObject

    /// <summary>
    /// Multiplies local scales up to the root, component by component. Parent rotations are
    /// ignored.
    /// </summary>
    public static Vector3 ComputeScale(Transform element)
    {
        Vector3 returnScale = element.localScale;
        Transform parent = element;

        while (parent.parent != null)
        {
            parent = parent.parent;
            returnScale = new Vector3(returnScale.x * parent.localScale.x, returnScale.y * parent.localScale.y, returnScale.z * parent.localScale.z);
        }

        return returnScale;
    }

    #endregion

    #region Quaternion

    /// <summary>
    /// Damps each Euler axis separately. currentVelocity must persist between calls. The threshold
    /// is a distance between Euler triples, so angles that are close across the 0/360 wrap still
    /// count as far apart. On snapping to target, the velocity is left as it was.
    /// </summary>
    public static Quaternion SmoothDampQuaternion(Quaternion current, Quaternion target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float threshold)
    {
        Vector3 c = current.eulerAngles;
        Vector3 t = target.eulerAngles;

        if (Vector3.Distance(c, t) < threshold)
        {
            return target;
        }

        float x = Mathf.SmoothDampAngle(c.x, t.x, ref currentVelocity.x, smoothTime, maxSpeed);
        float y = Mathf.SmoothDampAngle(c.y, t.y, ref currentVelocity.y, smoothTime, maxSpeed);
        float z = Mathf.SmoothDampAngle(c.z, t.z, ref currentVelocity.z, smoothTime, maxSpeed);

        return Quaternion.Euler(x, y, z);
    }
    #endregion
}
