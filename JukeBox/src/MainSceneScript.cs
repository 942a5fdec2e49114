/*
 * Runs the main jukebox screen and turns key presses into album and song selections. Awake loads
 * scene 0 when settings are not yet initialized; otherwise it fills the queue and album panels and
 * hides the dialogs. Each frame, Update reads the configured keys and passes each one to
 * HandleInput as a digit or a command string, unless a dialog is open. Digits collect in the
 * static InputString: the first accept moves them into AlbumNumber and selects that album, and the
 * second accept hands both numbers to QueueSong. Update then shows or hides the album and song
 * entry panels according to which of the two strings is empty.
 */
using System.Collections;
using uAudio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainSceneScript : MonoBehaviour
{
		public GameObject AlbumInputPanel;
		public Text AlbumInputTypeLabel;
		public Text AlbumInputLabel;
		public GameObject SongInputPanel;
		public Text SongInputTypeLabel;
		public Text SongInputLabel;
		public Text SongStatsLabel;
		public Text DebugLabel;
		public Text VersionLabel;
		public GameObject TouchInputPanelButton;
		public GameObject FlipLeftButton;
		public GameObject FlipRightButton;
		/// <summary>
		/// Cached instance that Instance fills on first use.
		/// </summary>
		private static MainSceneScript m_dialog;
		/// <summary>
		/// Album digits confirmed by the first accept; while it is empty, typed digits are still
		/// the album number, and Update and accept both branch on this.
		/// </summary>
		public static string AlbumNumber = string.Empty;
		/// <summary>
		/// Digits typed so far for whichever number is being entered; Update trims it to 9
		/// characters.
		/// </summary>
		public static string InputString = string.Empty;
		/// <summary>
		/// Counts cancels made with nothing typed and no album selected. The first such cancel only
		/// raises it to 1; the next one, if the filter label has text, clears the filter and sets
		/// it back to 0.
		/// </summary>
		private int m_cancelCount;
		/// <summary>
		/// Returns the cached instance, or searches the scene once; if none is found it logs and
		/// returns the empty reference.
		/// </summary>
		public static MainSceneScript Instance()
		{
			if (!m_dialog)
			{
				// Find one if one isn't set yet
				m_dialog = FindObjectOfType(typeof (MainSceneScript)) as MainSceneScript;
				// If there isn't one there, you forgot to attach it
				if (!m_dialog) ApplicationSettings.WriteLog("There needs to be one active MainSceneScript script on a GameObject in your scene.");
			}
			return m_dialog;
		}

		private void Awake()
		{
			// Returns before touching any panel, because every later step reads settings that only
			// exist after initialization.
			if (!ApplicationSettings.Initialized)
			{
				//Change The Scene To Starup
				SceneManager.LoadScene(0);
				return;
			}

			VersionLabel.text = string.Format("Version {0}", ApplicationSettings.VERSION_NUMBER);

			//Populate The Queue
			QueuePanelScript.Instance().PopulateQueuePanel();

			//Populate The List
			AlbumListPanelScript.Instance().FilterList(string.Empty, string.Empty, string.Empty, string.Empty);
			// The filter is set before the panels are built, so the panels start from the empty
			// filter passed here.
			AlbumListPanelScript.Instance().CreateAlbumPanels();

			//Hide All Windows
			MainMenuScript.Instance().CloseDialog(true);
			SearchEntryPanelScript.Instance().CloseDialog(true);
			TouchSearchPanelScript.Instance().CloseDialog(true);
			KeyAssignmentScript.Instance().CloseDialog();
			KeyPressAssignScript.Instance().CloseDialog();
			Top10Script.Instance().CloseDialog(true);
			TouchScreenPanel.Instance().CloseDialog(true);

			//Set The Touch Screen
			TouchInputPanelButton.SetActive(ApplicationSettings.IsTouchEnabled());
			FlipLeftButton.SetActive(ApplicationSettings.IsTouchEnabled());
			FlipRightButton.SetActive(ApplicationSettings.IsTouchEnabled());
		}

		private void OnApplicationQuit()
		{
			ApplicationSettings.PreShutDown();
		}

		// Use this for initialization
		private void Start()
		{
			if (SongStatsLabel != null)
			{
				// "#,#0" adds thousands separators and keeps at least one digit, so 1234 shows as
				// "1,234" and 0 shows as "0".
				SongStatsLabel.text = string.Format("{0:#,#0} songs in {1:#,#0} albums found.", ApplicationSettings.SongCount,
					ApplicationSettings.NumericAlbumList.Count);
			}

			AlbumInputPanel.SetActive(false);
			// -1 is the value used throughout this class to mean that no album is highlighted.
			AlbumListPanelScript.Instance().HighlightAlbum(-1);
			SongInputPanel.SetActive(false);
		}
		
		/// <summary>
		/// Update stops when this returns true, so while the menu, top-10, search or key-assignment
		/// dialog is open, keys reach only that dialog.
		/// </summary>
		private bool IsDialogShowing()
		{
			return MainMenuScript.Instance().IsMenuShowing() || Top10Script.Instance().IsMenuShowing() || SearchEntryPanelScript.Instance().IsShowing() || KeyAssignmentScript.Instance().IsMenuShowing();
		}

		// Update is called once per frame
		private void Update()
		{
			if (!ApplicationSettings.Initialized) return;

			if (IsDialogShowing()) return;

			// Volume uses GetKey, so it repeats every frame while the key is held; every other key
			// uses GetKeyUp and fires once, on release.
			if (Input.GetKey((KeyCode)ApplicationSettings.VolumeUpKey))
			{
				HandleInput(string.Empty, "volumeup");
			}

			if (Input.GetKey((KeyCode)ApplicationSettings.VolumeDownKey))
			{
				HandleInput(string.Empty, "volumedown");
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.EscapeKey))
			{
				HandleInput(string.Empty, "escape");
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.MenuKey))
			{
				HandleInput(string.Empty, "menu");
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.SkipKey))
			{
				HandleInput(string.Empty, "skipsong");
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.PauseKey))
			{
				HandleInput(string.Empty, "pause");
			}

			// Page flipping works only while no album is selected (AlbumNumberSelected is 0), so
			// these keys cannot move the list during song entry.
			if (Input.GetKeyUp((KeyCode)ApplicationSettings.NextPageKey) && ApplicationSettings.AlbumNumberSelected == 0)
			{
				HandleInput(string.Empty, "flipleft");
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.PreviousPageKey) && ApplicationSettings.AlbumNumberSelected == 0)
			{
				HandleInput(string.Empty, "flipright");
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.AcceptKey))
			{
				HandleInput(string.Empty, "accept");
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.CancelKey))
			{
				HandleInput(string.Empty, "cancel");
			}

			// Each digit key adds one character through HandleInput, with an empty command.
			if (Input.GetKeyUp((KeyCode)ApplicationSettings.ZeroKey))
			{
				HandleInput("0", string.Empty);
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.OneKey))
			{
				HandleInput("1", string.Empty);
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.TwoKey))
			{
				HandleInput("2", string.Empty);
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.ThreeKey))
			{
				HandleInput("3", string.Empty);
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.FourKey))
			{
				HandleInput("4", string.Empty);
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.FiveKey))
			{
				HandleInput("5", string.Empty);
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.SixKey))
			{
				HandleInput("6", string.Empty);
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.SevenKey))
			{
				HandleInput("7", string.Empty);
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.EightKey))
			{
				HandleInput("8", string.Empty);
			}

			if (Input.GetKeyUp((KeyCode)ApplicationSettings.NineKey))
			{
				HandleInput("9", string.Empty);
			}

			// Caps entry at 9 digits so int.Parse in accept always gets a number that fits an int.
			if (InputString.Length > 9)
			{
				InputString = InputString.Substring(0, 9);
			}

			// Panel states: digits with no album shows the album box; digits after an album shows
			// the song box; an album with no digits yet shows both; nothing at all hides both and
			// resets the album box.
			if (InputString != string.Empty && AlbumNumber == string.Empty)
			{
				AlbumInputPanel.SetActive(true);
				AlbumInputLabel.text = InputString;
			}
			else if (InputString != string.Empty && AlbumNumber != string.Empty)
			{
				SongInputPanel.SetActive(true);
				SongInputLabel.text = InputString;
			}
			else if (InputString == string.Empty && AlbumNumber != string.Empty)
			{
				AlbumInputPanel.SetActive(true);
				SongInputPanel.SetActive(true);
			}
			else
			{
				AlbumInputPanel.SetActive(false);
				SongInputPanel.SetActive(false);
				AlbumInputTypeLabel.text = "Album #";
				// Moves the album box back to the song box's x, undoing the leftward shift made on
				// the first accept.
				AlbumInputPanel.transform.localPosition = new Vector3(SongInputPanel.transform.localPosition.x, AlbumInputPanel.transform.localPosition.y,
					AlbumInputPanel.transform.localPosition.z);
			}
		}

		/// <summary>
		/// Appends any digit first, then runs the command in lower case; an empty command matches
		/// no case, so a digit alone only extends InputString.
		/// </summary>
		public void HandleInput(string p_input, string p_command)
		{
			VolumeScript _control = null;
			uAudioPlayer _audio = null;
			// The player is looked up on every call, but only pause and skipsong use it.
			_audio = (uAudioPlayer) FindObjectOfType(typeof (uAudioPlayer));
			int _albumNumber = 0;

			ApplicationSettings.WriteLog(string.Format("Handing Input: {0}, Command: {1}", p_input, p_command));

			if (p_input != string.Empty)
			{
				InputString += p_input;
			}

			switch (p_command.ToLower())
			{
				case "escape":
				case "cancel":
					// Cancel steps back one level. With "123" typed it becomes "12". With one song
					// digit left, song entry is cleared. With no song digits, album 42 goes back
					// to being edited as "42". With nothing typed or selected, everything is
					// cleared.
					if (InputString.Length > 1)
					{
						UnityEngine.Debug.Log("Still Have Input..." + InputString);
						InputString = InputString.Substring(0, InputString.Length - 1);
					}
					else if (ApplicationSettings.AlbumNumberSelected != 0)
					{
						UnityEngine.Debug.Log("AlbumNumber=" + ApplicationSettings.AlbumNumberSelected);

						if (InputString.Length == 1)
						{
							SongInputPanel.SetActive(false);
							SongInputLabel.text = string.Empty;
							InputString = string.Empty;
						}
						else
						{
							// Puts the selected album number back into the entry string and clears
							// the selection, so the user returns to album entry with the old
							// digits.
							InputString = ApplicationSettings.AlbumNumberSelected.ToString();
							AlbumNumber = string.Empty;
							ApplicationSettings.AlbumNumberSelected = 0;
							SongInputPanel.SetActive(false);
							AlbumInputTypeLabel.text = "Album #";
							AlbumInputPanel.transform.localPosition = new Vector3(SongInputPanel.transform.localPosition.x, AlbumInputPanel.transform.localPosition.y,
								AlbumInputPanel.transform.localPosition.z);
						}
					}
					else
					{
						//Clear The Boxes
						InputString = string.Empty;
						AlbumInputPanel.SetActive(false);
						SongInputPanel.SetActive(false);
						AlbumInputTypeLabel.text = "Album #";
						AlbumInputPanel.transform.localPosition = new Vector3(SongInputPanel.transform.localPosition.x, AlbumInputPanel.transform.localPosition.y,
							AlbumInputPanel.transform.localPosition.z);

						//Clear Up The Album List
						AlbumListPanelScript.Instance().HighlightAlbum(-1);

						//If filtered show full list first...
						if (AlbumListPanelScript.Instance().FilterListLabel.text != string.Empty && m_cancelCount > 0)
						{
							AlbumListPanelScript.Instance().FilterList(string.Empty, string.Empty, string.Empty, string.Empty);
							AlbumListPanelScript.Instance().PopulatePanels();
							m_cancelCount = 0;
						}
						else
						{
							m_cancelCount++;
						}
					}
					break;
				case "accept":
					// First accept: the typed digits become the album, song entry opens, and the
					// album is marked as selected.
					if (AlbumNumber == string.Empty && InputString != string.Empty)
					{
						AlbumNumber = InputString;
						InputString = string.Empty;
						SongInputPanel.SetActive(true);
						SongInputTypeLabel.text = "Song #";
						SongInputLabel.text = string.Empty;
						_albumNumber = int.Parse(AlbumNumber);

						ApplicationSettings.AlbumNumberSelected = _albumNumber;

						//If The Current Page Doesn't Have This Album On It, Go To It Wherever It Is
						if (_albumNumber > AlbumListPanelScript.CurrentAlbumNumber || _albumNumber <= AlbumListPanelScript.CurrentAlbumNumber - 4)
						{
							AlbumListPanelScript.Instance().GotoAlbum(_albumNumber);
						}
						else
						{
							AlbumListPanelScript.Instance().HighlightAlbum(_albumNumber);
						}

						// Shifts the album box left by its own width so it sits beside the song
						// box instead of overlapping it.
						AlbumInputPanel.transform.localPosition = new Vector3(SongInputPanel.transform.localPosition.x - AlbumInputPanel.GetComponent<RectTransform>().rect.width,
							AlbumInputPanel.transform.localPosition.y, AlbumInputPanel.transform.localPosition.z);
					}
					else if (InputString != string.Empty)
					{
						QueueSong(AlbumNumber, InputString);
						AlbumInputPanel.transform.localPosition = new Vector3(SongInputPanel.transform.localPosition.x, AlbumInputPanel.transform.localPosition.y,
							AlbumInputPanel.transform.localPosition.z);
						AlbumInputPanel.SetActive(false);
						SongInputPanel.SetActive(false);

						//Clear Up The Album List
						AlbumListPanelScript.Instance().HighlightAlbum(-1);
					}
					break;
				case "flipleft":
					AlbumListPanelScript.Instance().FlipLeft();
					break;
				case "flipright":
					AlbumListPanelScript.Instance().FlipRight();
					break;
				case "pause":
					_audio.Pause();
					break;
				case "menu":
					if (!MainMenuScript.Instance().IsMenuShowing())
					{
						MainMenuScript.Instance().CreateMainMenu();
						MainMenuScript.Instance().ShowDialog();
					}
					break;
				case "search":
					if (!MainMenuScript.Instance().IsMenuShowing())
					{
						MainMenuScript.Instance().CreateSearchMenu();
						MainMenuScript.Instance().ShowDialog();
					}
					break;
				case "volumeup":
					_control = FindObjectOfType<VolumeScript>();
					// Each call moves the slider by one unit; because Update uses GetKey, holding
					// the key repeats this every frame.
					if (_control != null) _control.VolumeSlider.value++;
					break;
				case "volumedown":
					_control = FindObjectOfType<VolumeScript>();
					if (_control != null) _control.VolumeSlider.value--;
					break;
				case "showtouchpanel":
					if (TouchScreenPanel.Instance().IsShowing())
					{
						TouchScreenPanel.Instance().CloseDialog(false);
					}
					else
					{
						TouchScreenPanel.Instance().ShowDialog();
					}
					break;
				case "hidetouchpanel":
					TouchScreenPanel.Instance().CloseDialog(false);
					break;
				case "skipsong":
					// Stats are keyed by the lower-cased file name. A song's first skip creates an
					// entry with PlayCount 0 and SkipCount 1; later skips only add to SkipCount.
					// Playback stops even when no song is current.
					if (ApplicationSettings.CurrentSong != null)
					{
						if (ApplicationSettings.SongStats.ContainsKey(ApplicationSettings.CurrentSong.FileName.ToLower()))
						{
							ApplicationSettings.SongStats[ApplicationSettings.CurrentSong.FileName.ToLower()].SkipCount++;
						}
						else
						{
							SongStats _stat = new SongStats();
							_stat.SongFilename = ApplicationSettings.CurrentSong.FileName;
							_stat.PlayCount = 0;
							_stat.SkipCount = 1;
							ApplicationSettings.SongStats.Add(ApplicationSettings.CurrentSong.FileName.ToLower(), _stat);
						}
					}
					_audio.Stop();
					break;
			}
		}

		/// <summary>
		/// An album that fails to parse clears all entry. A song that fails to parse clears only
		/// the song digits and keeps the album. On success, both strings are cleared and the
		/// selection is reset after the song is queued.
		/// </summary>
		private void QueueSong(string p_albumNumber, string p_songNumber)
		{
			int _albumNumber = 0;
			int _songNumber = 0;

			if (!int.TryParse(p_albumNumber, out _albumNumber))
			{
				AlbumNumber = string.Empty;
				InputString = string.Empty;
				return;
			}

			if (!int.TryParse(p_songNumber, out _songNumber))
			{
				InputString = string.Empty;
				return;
			}

			ApplicationSettings.QueueSong(_albumNumber, _songNumber);
			AlbumNumber = string.Empty;
			InputString = string.Empty;
			ApplicationSettings.AlbumNumberSelected = 0;
		}
}
