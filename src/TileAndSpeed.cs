/*
 * Serializable pair that ties a tile asset to a float speed value.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[System.Serializable]
public struct TileAndSpeed
{
	public float speed;
	public TileBase tile;
}
