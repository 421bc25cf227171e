/*
 * At start, copies _sortingOrder onto this object's Renderer, if it has one.
 */
using UnityEngine;

public class setSortingOrder : MonoBehaviour {

	public int _sortingOrder;
	public int _sortingLayer;

	// Use this for initialization
	void Start () {
		if (GetComponent<Renderer>() ) GetComponent<Renderer>().sortingOrder =	_sortingOrder;
	}

}
