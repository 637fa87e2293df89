/*
 * Makes a menu character hop at random across MainMenu's 5x5 grid. After a one-second delay, each
 * frame while idle has a 1% chance to call Move. Move picks a free neighbouring cell and claims
 * it, and SmoothMove then animates the hop and frees the old cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIVEVIO;

public class UICharacters : MonoBehaviour
{
	public Coord gridPosition;
	public Transform visualTransform;
	public bool isMoving;
	public GameObject selectionRing;
	public float jumpingHeight = 2f;
	float startDelay = 1f;

	// Update is called once per frame
	void Update()
	{
		if (startDelay <= 0)
		{
			if (!isMoving)
			{
				if (Random.value > 0.99f)
				{
					Move();
				}
			}
		}
		else
		{
			startDelay -= Time.deltaTime;
		}
	}

	public void Move()
	{
		int horizontal = 0;
		int vertical = 0;
		for (int x = -1; x <= 1; x++)
		{
			for (int y = -1; y <= 1; y++)
			{
				// Keeps only the four orthogonal neighbours: one of x and y is 0 and the other is
				// ±1.
				if (x * x != y * y)
				{
					int tileToCheckX = gridPosition.x + x;
					int tileToCheckY = gridPosition.y + y;
					if (tileToCheckX > -1 && tileToCheckY > -1 && tileToCheckX < 5 && tileToCheckY < 5)
					{
						if (MainMenu.instance.mainMenuTiles[gridPosition.x + x, gridPosition.y + y] == MainMenu.MainMenuTileType.NULL)
						{
							// Move for real
							horizontal = x;
							vertical = y;
							// Each free neighbour replaces the current choice. Half the time the
							// search stops there, because x and y are pushed past the loop bounds;
							// otherwise a neighbour checked later can override it.
							if (Random.value > 0.5f) // Change the way that it selects what tiles to move upon priority the closer it comes to 0.5f
							{
								x = 2;
								y = 2;
							}
						}
					}
				}
			}
		}
		// Both values stay zero when no neighbour is free, and the character then stays put.
		if (horizontal != 0 || vertical != 0)
		{
			// The target is claimed before the animation starts so that no other character picks
			// it during the hop; the old cell stays marked until SmoothMove ends.
			MainMenu.instance.mainMenuTiles[gridPosition.x + horizontal, gridPosition.y + vertical] = MainMenu.MainMenuTileType.PLAYER;
			// Turns to face the move: (1,0) gives -90°, (-1,0) gives 90°, (0,1) gives 0° and
			// (0,-1) gives 180°.
			visualTransform.localRotation = Quaternion.Euler(0, ((-horizontal * 90) + ((90 - (vertical * 90))) * vertical*vertical), 0);
			StartCoroutine(SmoothMove(horizontal, vertical));
		}
	}

	IEnumerator SmoothMove(int horizontal, int vertical)
	{
		isMoving = true;
		Vector3 start = transform.localPosition;
		Vector3 end = start + new Vector3(horizontal * 12, 0, -vertical * 12);

		// t rises by 10·deltaTime, so the hop takes about 0.1 s; the visual child follows a half
		// sine that peaks at jumpingHeight when t is 0.5.
		for (float t = 0; t <= 1; t += Time.deltaTime * 10)
		{
			transform.localPosition = Vector3.Lerp(start, end, t);
			visualTransform.localPosition = new Vector3(0, jumpingHeight * Mathf.Sin(Mathf.PI * t), 0);
			yield return null;
		}

		transform.localPosition = end;
		visualTransform.localPosition = Vector3.zero;
		MainMenu.instance.mainMenuTiles[gridPosition.x, gridPosition.y] = MainMenu.MainMenuTileType.NULL;
		gridPosition.x += horizontal;
		gridPosition.y += vertical;

		// isMoving stays true through a 0.25 s pause, so Update cannot start the next hop right
		// away.
		yield return new WaitForSeconds(0.25f);
		isMoving = false;
	}
}
