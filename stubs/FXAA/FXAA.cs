// Stand-in for the FXAA post-processing component: it keeps whether it is enabled.
using UnityEngine;

public class FXAA : MonoBehaviour { }
