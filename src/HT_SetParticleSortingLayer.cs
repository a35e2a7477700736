/*
 * On start, applies the inspector's sorting layer and order to the particle renderer.
 */
using UnityEngine;

public class HT_SetParticleSortingLayer : MonoBehaviour {

	public string sortingLayerName;
	public int sortingOrder;

	void Start () {
		particleSystem.renderer.sortingLayerName = sortingLayerName;
		particleSystem.renderer.sortingOrder = sortingOrder;
	}
}
