// Stand-in for the SSAO image effect's component: it can be switched on and off; it renders nothing.
using UnityEngine;

public class SSAOEffect : MonoBehaviour
{
}
