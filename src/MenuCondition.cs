/*
 * Abstract component whose subclasses check string arguments and return a MenuState.
 */
using UnityEngine;

public abstract class MenuCondition :MonoBehaviour {

	public abstract MenuState TestCondition(params string[] info);
}
