// Stand-in for NGUI: UIDragObject, moves its target with drags (no drag ever comes: the target stays).
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
    public Transform target;
    public float momentumAmount = 35f;
}
