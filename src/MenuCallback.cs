/*
 * Abstract Unity component whose subclasses receive a menu callback as string arguments.
 */
using UnityEngine;

public abstract class MenuCallback : MonoBehaviour
{

    public abstract void ReceiveMenuCallback(params string[] info);
}
