using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rebuilds the visible queue list from ApplicationSettings.SongQueue.
/// </summary>
public class QueuePanelScript : MonoBehaviour
{
		public Transform ContentPanel;
		public GameObject QueueItemPrefab;
		public Text SongQueueLabel;
		public GameObject DialogObject;

		private static QueuePanelScript m_dialog = null;

		public static QueuePanelScript Instance()
		{
			if (!m_dialog)
			{
				// Find one if one isn't set yet
				m_dialog = FindObjectOfType(typeof (QueuePanelScript)) as QueuePanelScript;
				// If there isn't one there, you forgot to attach it
				if (!m_dialog) ApplicationSettings.WriteLog("There needs to be one active QueuePanelScript script on a GameObject in your scene.");
			}
			return m_dialog;
		}

		public void ClearQueue()
		{
			ApplicationSettings.SongQueue.Clear();
			PopulateQueuePanel();
		}
		public void PopulateQueuePanel()
		{
			GameObject _queueItem = null;
			QueueItemScript _queueItemControl = null;

			//Clear Current Queue List
			// Children are removed from last to first. Destroy takes effect at frame end, so new
			// rows are added next to old ones still going away.
			for (var _previousSongCounter = ContentPanel.transform.childCount - 1; _previousSongCounter >= 0; _previousSongCounter--)
			{
				GameObject _removeObject = ContentPanel.transform.GetChild(_previousSongCounter).gameObject;
				Destroy(_removeObject);
			}

			if (ApplicationSettings.SongQueue.Count > 0)
			{
				// Singular wording for exactly one song.
				if (ApplicationSettings.SongQueue.Count == 1)
				{
					SongQueueLabel.text = string.Format("{0} SONG IN THE QUEUE", ApplicationSettings.SongQueue.Count);
				}
				else
				{
					SongQueueLabel.text = string.Format("{0} SONGS IN THE QUEUE", ApplicationSettings.SongQueue.Count);
				}
			}
			else
			{
				SongQueueLabel.text = "NO SONGS IN THE QUEUE. ADD SOME!";
			}

			foreach (QueueItem _song in ApplicationSettings.SongQueue)
			{
				_queueItem = Instantiate(QueueItemPrefab);
				_queueItemControl = _queueItem.GetComponent<QueueItemScript>();
				_queueItemControl.Mp3File = _song.Mp3File;
				// Scale is reset before parenting; SetParent keeps the local values, so the row
				// takes the panel's scale.
				_queueItem.transform.localScale = new Vector3(1, 1, 1);
				_queueItem.transform.SetParent(ContentPanel, false);
			}
		}
}
