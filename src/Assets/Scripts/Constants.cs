using UnityEngine;

public static class Constants
{
    // 타일 단위로 반올림
    public static Vector3 RoundVector3(Vector3 v)
    {
        return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
    }
}
