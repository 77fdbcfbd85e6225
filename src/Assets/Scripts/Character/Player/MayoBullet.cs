using UnityEngine;

public class MayoBullet : MonoBehaviour
{
    /// <summary>
    /// Destroys the whole GameObject, not only this component; Unity removes it after the current
    /// frame.
    /// </summary>
    public virtual void DestroyThisGameObject()
    {
        Destroy(this.gameObject);
    }
}
