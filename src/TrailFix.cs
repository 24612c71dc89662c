/*
 * Clears the trail renderer's points once at Start, dropping any trail recorded before then.
 */
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]
public class TrailFix : MonoBehaviour {
	private void Start()
	{
		TrailRenderer tr = GetComponent<TrailRenderer>();
		tr.Clear();
	}
}
