using UnityEngine;

public static class Constants
{
    // 타일 단위로 반올림 (-0 은 0 으로)
    public static Vector3 RoundVector3(Vector3 v)
    {
        return new Vector3(Mathf.Round(v.x) + 0f, Mathf.Round(v.y) + 0f, Mathf.Round(v.z) + 0f);
    }
}
