// Stand-in for the tk2d tint adapter component, which the code only looks up on a GameObject.
using UnityEngine;

public class tk2dTintAdapter : MonoBehaviour
{
}
