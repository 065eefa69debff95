using UnityEngine;

/// <summary>
/// Keeps this object on its target plus an offset, after each frame's Update.
/// </summary>
public class FollowTarget : MonoBehaviour
{
    public EditorReferences references = new EditorReferences();

    public Transform Target
    {
        get { return references.target; }
        set { references.target = value; }
    }

    private void LateUpdate()
    {
        if (references.target)
        {
            transform.position = references.target.position + references.offset;
        }
    }

    [System.Serializable]
    public class EditorReferences
    {
        public Transform target;
        public Vector3 offset;
    }
}
