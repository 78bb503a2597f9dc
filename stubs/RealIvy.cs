// Stand-in for the two Real Ivy types that src/ names, not Real Ivy itself: empty components.
using UnityEngine;

namespace Dynamite3D.RealIvy
{
    public class RuntimeBakedIvy : MonoBehaviour { }

    public class UIDropDownZone : MonoBehaviour { }
}
