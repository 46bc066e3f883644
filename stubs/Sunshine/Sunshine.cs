// Plain stand-ins for the Sunshine renderer add-ons (sun shadows): components with nothing to draw here.
using UnityEngine;

public class Sunshine : MonoBehaviour { }

public class SunshineCamera : MonoBehaviour { }
