/*
 * Unity component for a board tile that can receive pointer clicks, holding a linked tile object
 * and a wall flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PRIVEVIO;

public class GroundTile : MonoBehaviour, IPointerClickHandler {

	public TileObject tileObject;
	[HideInInspector]
	public bool isWall;

	public void OnPointerClick(PointerEventData eventData) {
	}
}
