/*
 * Runs the main menu scene. On start it takes grid cells in turn from a shuffled queue of all 25
 * cells of a 5x5 grid, spawns each character prefab there, marks those cells in mainMenuTiles
 * (which UICharacters read and update as they hop), and shows the grid shrunk and raised. Button
 * handlers start ShowDimmer, which fades a black overlay in, swaps between the menu and
 * character-selection canvases or loads scene index 2, and then fades back out. GoToGame passes
 * the character whose selection ring is shown to GameManager. Other handlers open the high score
 * and settings windows and pass slider values to SoundManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PRIVEVIO;
using UnityEngine.SceneManagement;
using MahjongChampions;
using System.Linq;

public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Singleton set in Awake; UICharacters reach mainMenuTiles through it.
	/// </summary>
	public static MainMenu instance;
	public GameObject canvasMsgs;
	public GameObject highScoreWindow;
	public GameObject settingsWindow;
	HighscoreSlot[] highScoreSlots;

	[Header("Music Sound Settings")]
	public Slider musicSlider;
	public Slider soundSlider;

	[Header("Character Prefabs")]
	public GameObject[] characterPrefabs;
	public CharacterDefinition[] characterDefinitions;
	public UICharacters[] characterScriptArray;
	public Image[] buttons;
	public Transform tileParent;

	[Header("Canvases")]
	public GameObject canvasDimmer;
	public CanvasGroup canvasDimmerGroup;
	public GameObject canvasCharacterSelection;
	public GameObject canvasMainMenu;

	[HideInInspector]
	public int selectedCharacter;

	[Header("Character Selection")]
	public Text championClass;
	public Text championDesc;
	public Text strength;
	public Text utility;
	public Text luck;


	public enum MainMenuTileType { NULL, PLAYER, PRACTICE_POLE };

	[HideInInspector]
	public MainMenuTileType[,] mainMenuTiles;

	void Awake()
	{
		// The first MainMenu to wake becomes the instance; a later, different one destroys its own
		// GameObject.
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}
		// Music starts only if it is not already playing, so a track that is already running keeps
		// going instead of restarting.
		if (!SoundManager.instance.musicSource.isPlaying)
		{
			SoundManager.instance.musicSource.Play();
		}
	}

	// Update is called once per frame
	void Update()
	{
		// If the character selection screen is active, space skips to the next
		if (canvasCharacterSelection.activeSelf && Input.GetKeyDown(KeyCode.Space))
		{
			// Wraps through indices 0, 1 and 2: from 2, (2 + 1) % 3 gives 0.
			SetCharacterClass((selectedCharacter + 1) % 3);
		}
	}

	/// <summary>
	/// Dims the previous button to alpha 0.33 and hides its ring, then shows the new ring, fills
	/// the text fields and brings the new button to full alpha. selectedCharacter must still hold
	/// the old index when the old button is dimmed. GoToGame later finds the choice by which ring
	/// is active.
	/// </summary>
	public void SetCharacterClass(int characterIndex)
	{
		// Set the old button back to old state
		buttons[selectedCharacter].color = new Color(buttons[selectedCharacter].color.r, buttons[selectedCharacter].color.g, buttons[selectedCharacter].color.b, 0.33f);
		characterScriptArray[selectedCharacter].selectionRing.SetActive(false);
		// Set the new button
		selectedCharacter = characterIndex;
		characterScriptArray[selectedCharacter].selectionRing.SetActive(true);
		
		// Update the information in the window.
		CharacterDefinition characterDefinition = characterDefinitions[characterIndex];
		championClass.text = characterDefinition.characterName;
		championDesc.text = characterDefinition.characterDefinition;
		// For example, a strength of 2 shows "STRENGTH: 2/3".
		strength.text = "STRENGTH: " + characterDefinition.strength + "/3";
		utility.text = "UTILITY: " + characterDefinition.Utility + "/3";
		luck.text = "LUCK: " + characterDefinition.Luck + "/3";

		// Hightlight the new selected button.
		buttons[characterIndex].color = new Color(buttons[characterIndex].color.r, buttons[characterIndex].color.g, buttons[characterIndex].color.b, 1f);
	}

	void Start()
	{
		highScoreSlots = highScoreWindow.GetComponentsInChildren<HighscoreSlot>();

		// The sound slider reads only the first effects source; SetSoundEffectsVolume writes the
		// same value to every source.
		musicSlider.value = SoundManager.instance.musicSource.volume;
		soundSlider.value = SoundManager.instance.efxSources[0].volume;

		mainMenuTiles = new MainMenuTileType[5, 5];

		// Generate a random order
		Coord[] tileArray = new Coord[25];
		// Filled below with the UICharacters of each spawned prefab in prefab order; the rest of
		// the menu indexes it from 0 to 2.
		characterScriptArray = new UICharacters[3];
		for (int x = 0; x < 5; x++)
		{
			for (int y = 0; y < 5; y++)
			{
				// Cell (x, y) goes to index y*5+x, so (3,1) lands at 8. This order has no effect
				// on placement because the array is shuffled next.
				tileArray[y * 5 + x] = new Coord(x, y);
			}
		}

		// The shuffle seed comes from Unity's Random. Dequeuing hands out each cell at most once,
		// so no two characters start on the same cell.
		Queue<Coord> randomQueue = new Queue<Coord>(Utility.ShuffleArray(tileArray, Random.Range(-int.MaxValue, int.MaxValue)));
		Vector3 startingPoint = new Vector3(0, 0, 0);
		for (int i = 0; i < characterPrefabs.Length; i++)
		{
			Coord currentCoord = randomQueue.Dequeue();
			// Cells are 12 units apart, and grid y maps to negative z, so cell (2,3) sits at (24,
			// 12, -36).
			Vector3 newPosition = new Vector3(currentCoord.x * 12, 12, -currentCoord.y * 12) + startingPoint;
			GameObject characterObject = Instantiate(characterPrefabs[i]);
			characterObject.transform.parent = tileParent;
			characterObject.transform.localPosition = newPosition;
			characterObject.GetComponent<UICharacters>().gridPosition = currentCoord;
			// Marks the cell as taken so that wandering characters never hop onto it.
			mainMenuTiles[currentCoord.x, currentCoord.y] = MainMenuTileType.PLAYER;
			characterScriptArray[i] = characterObject.GetComponent<UICharacters>();
		}

		// Set the tile parent to its position in the scene
		tileParent.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		tileParent.localPosition = new Vector3(0f, 33f, 0f);
	}

	public void GoToCharacterSelectionScreen()
	{
		StartCoroutine(ShowDimmer(true));
	}

	public void GoToMainMenu()
	{
		StartCoroutine(ShowDimmer(false));
	}

	public void GoToGame()
	{
		// Stops at the first character whose ring is active by setting i past the bound. If no
		// ring is active, GameManager.characterDefinition keeps its earlier value.
		for (int i = 0; i < 3; i++)
		{
			if (characterScriptArray[i].selectionRing.activeSelf)
			{
				GameManager.characterDefinition = characterDefinitions[i];
				i = 4;
			}
		}
		StartCoroutine(ShowDimmer(false, true));
	}

	// Shows a black screen over the menu.
	IEnumerator ShowDimmer(bool characterSelection, bool goToGame = false)
	{
		// Raises the overlay alpha by deltaTime/0.5 each frame, about half a second in total, then
		// pins it to 1 because the loop ends just short of or past 1. With goToGame it loads scene
		// 2 and never fades out. Otherwise it swaps canvases and the grid layout while the screen
		// is black, waits 0.1 s, fades out the same way and turns the overlay off.
		canvasDimmer.SetActive(true);

		for (float t = 0; t <= 1; t += Time.deltaTime / 0.5f)
		{
			canvasDimmerGroup.alpha = t;
			yield return null;
		}
		canvasDimmerGroup.alpha = 1;

		if (goToGame)
		{
			SceneManager.LoadScene(2);
		}
		else
		{
			if (characterSelection)
			{
				canvasMainMenu.SetActive(false);
				canvasCharacterSelection.SetActive(true);
				tileParent.localScale = new Vector3(1f, 1f, 1f);
				tileParent.localPosition = new Vector3(0f, 0f, 0f);
				//highLight the default button
				for (int i = 0; i < 3; i++)
				{
					// Dims all three buttons so that only the one SetCharacterClass brightens
					// stays at full alpha.
					buttons[i].color = new Color(buttons[i].color.r, buttons[i].color.g, buttons[i].color.b, 0.33f);
				}

				// Because the index is 0 before the call, SetCharacterClass first dims and hides
				// character 0 and then selects it again.
				selectedCharacter = 0;
				SetCharacterClass(selectedCharacter);
			}
			else
			{
				canvasMainMenu.SetActive(true);
				canvasCharacterSelection.SetActive(false);
				tileParent.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				tileParent.localPosition = new Vector3(0f, 33f, 0f);
				for (int i = 0; i < 3; i++)
				{
					// Hides every ring so that a stale selection cannot carry into a later
					// GoToGame.
					characterScriptArray[i].selectionRing.SetActive(false);
				}
			}
			yield return new WaitForSeconds(0.1f);

			for (float t = 1; t >= 0; t -= Time.deltaTime / 0.5f)
			{
				canvasDimmerGroup.alpha = t;
				yield return null;
			}
			canvasDimmerGroup.alpha = 0;
			canvasDimmer.SetActive(false);
		}
	}

	public void ShowHighScoreWindow()
	{
		// Fills one slot per configured entry with rank i+1, so the first slot shows rank 1. Slots
		// past the recorded scores are cleared, so highScoreSlots needs at least
		// numberOfHighscoreEnteries children.
		for (int i = 0; i < HighScoreManager.instance.numberOfHighscoreEnteries; i++)
		{
			if (i < HighScoreManager.instance.highestNumberOfMonstersKilled.Count)
			{
				highScoreSlots[i].AssignHighScore(i + 1, HighScoreManager.instance.highestNumberOfMonstersKilled[i], HighScoreManager.instance.descriptionOfDeath[i]);
			}
			else
			{
				highScoreSlots[i].Clear();
			}
		}

		canvasMsgs.SetActive(true);
		highScoreWindow.SetActive(true);
	}

	public void CloseHighScoreWindow()
	{
		canvasMsgs.SetActive(false);
		highScoreWindow.SetActive(false);
	}

	public void ShowSettingsWindow()
	{
		canvasMsgs.SetActive(true);
		settingsWindow.SetActive(true);
	}

	public void CloseSettingsWindow()
	{
		canvasMsgs.SetActive(false);
		settingsWindow.SetActive(false);
	}

	public void SetMusicVolume(float value)
	{
		SoundManager.instance.musicSource.volume = value;
	}

	public void SetSoundEffectsVolume(float value)
	{
		for (int i = 0; i < SoundManager.instance.efxSources.Length; i++)
		{
			SoundManager.instance.efxSources[i].volume = value;
		}
	}

	public void ClearHighscores()
	{
		// Deletes every PlayerPrefs key, not only the scores, then reloads HighScoreManager from
		// the emptied store.
		PlayerPrefs.DeleteAll();
		HighScoreManager.instance.LoadHighScores();
	}
}
