/*
 * A component holding the HUD's objects as public fields grouped by screen, with a static instance
 * set in Awake. A later Awake on another copy replaces the first. Scene and Host reach these
 * fields by reflection on their names.
 */
using UnityEngine;

// Holds the HUD's objects, assigned by the scene, for GameManager to show, hide and read.
public class GUIManager : MonoBehaviour
{
	/// <summary>
	/// Null until Awake runs.
	/// </summary>
	public static GUIManager instance = null;

	/// <summary>
	/// A field's name is also its "click" and "show" name, and Scene picks the components from its
	/// prefix. Renaming a field therefore changes the command and what it builds. Header only
	/// groups fields in the editor.
	/// </summary>
	[Header("Menu")]
	public GameObject imageBackground = null;
	public GameObject imageLogoGame = null;
	public GameObject imageLogoCompany = null;
	public GameObject buttonPlay = null;
	public GameObject buttonGameMode = null;
	public GameObject buttonSettings = null;
	public GameObject buttonSound = null;

	[Header("Settings")]
	public GameObject buttonTips = null;
	public GameObject buttonReverseDrag = null;
	public GameObject buttonBoardRotation = null;
	public GameObject sliderTouchSpeed = null;
	public GameObject buttonSettingsBack = null;

	[Header("In-game menu")]
	public GameObject buttonIGMResume = null;
	public GameObject buttonIGMRestart = null;
	public GameObject buttonIGMMenu = null;
	public GameObject buttonIGMSettings = null;

	[Header("Gameplay")]
	public GameObject hudGameplay = null;
	public GameObject buttonPause = null;
	public GameObject buttonPickup = null;
	public GameObject textPlayerIndicator = null;
	public GameObject imagePlayerIndicator = null;
	public GameObject imagePlayerTextBackground = null;
	public GameObject textInformation = null;

	[Header("Info panel")]
	public GameObject hudInfo = null;
	public GameObject textInfoHeader = null;
	public GameObject textInfoTitle = null;
	public GameObject textInfoBody = null;

	[Header("Result screen")]
	public GameObject hudResultScreen = null;
	public GameObject textResultScreenTitle = null;
	public GameObject imagePlayerIndicatorResultScreen = null;
	public GameObject buttonResultScreenMenu = null;
	public GameObject buttonResultScreenRestart = null;
	public GameObject buttonResultScreenNext = null;
	public GameObject buttonResultScreenRetry = null;

	private void Awake()
	{
		instance = this;
	}
}
