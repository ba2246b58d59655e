/*
 * Empty component; RequireComponent makes Unity add a Camera wherever this is attached.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class iPhoneNotchSupport : MonoBehaviour
{
}
