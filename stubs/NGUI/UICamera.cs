// Stand-in of NGUI's UICamera: the event camera component; the code only switches its GameObject on and off.
using UnityEngine;

public class UICamera : MonoBehaviour { }
