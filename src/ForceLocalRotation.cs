/*
 * Each late update, copies local rotation into world rotation, ignoring the parent's rotation.
 */
using UnityEngine;

public class ForceLocalRotation : MonoBehaviour
{
    void LateUpdate() {
        transform.rotation = transform.localRotation;
    }
}
