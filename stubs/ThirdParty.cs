// Stand-in for Wwise's Unity integration (AkEvent, its event data and event references) and
// for the DynamicBone asset, which cannot be had here: fields for data only.
using UnityEngine;

public class AkEvent : MonoBehaviour
{
    public AK.Wwise.Event data = new AK.Wwise.Event();
}

public class WwiseEventReference : ScriptableObject
{
}

public class DynamicBone : MonoBehaviour
{
    public bool m_DistantDisable;
    public float m_DistanceToObject = 20f;
}

namespace AK.Wwise
{
    public class Event
    {
        public WwiseEventReference WwiseObjectReference;
    }
}
