/*
 * Holds at most one instantiated prefab inside a serialized container and remembers the prefab it
 * came from. Setting new content destroys the previous instance first, then shows the container.
 * Removal acts only when given the same prefab that produced the current instance; it then hides
 * the container.
 */
using UnityEngine;

namespace CYTATOR.SyverioLive.UI
{
	public class CustomHeaderGUI : MonoBehaviour
	{
		#region Fields

		[SerializeField]
		private Transform m_ContentContainer;

		private GameObject m_CurrentContentPrefab;

		public GameObject CurrentContent { get; private set; }

		public bool HasCustomContent => CurrentContent != null;

		#endregion Fields

		#region Set/Remove Functions

		public GameObject SetCustomContent(GameObject contentPrefab)
		{
			return SetCustomContent(contentPrefab.transform).gameObject;
		}

		public T SetCustomContent<T>(T contentPrefab) where T : Component
		{
			// The remembered prefab is passed, so the removal below matches it.
			if (HasCustomContent) RemoveCustomContent(m_CurrentContentPrefab);

			m_CurrentContentPrefab = contentPrefab.gameObject;
			var content = Instantiate(contentPrefab, m_ContentContainer);
			CurrentContent = content.gameObject;

			m_ContentContainer.gameObject.SetActive(true);

			return content;
		}

		public void RemoveCustomContent(GameObject contentPrefab)
		{
			RemoveCustomContent(contentPrefab.transform);
		}

		public void RemoveCustomContent<T>(T contentPrefab) where T : Component
		{
			// A different prefab, or the instance instead of the prefab, leaves the current
			// content in place.
			if (contentPrefab.gameObject == m_CurrentContentPrefab)
			{
				Destroy(CurrentContent);
				m_CurrentContentPrefab = null;
				CurrentContent = null;

				m_ContentContainer.gameObject.SetActive(false);
			}
		}

		#endregion Set/Remove Functions
	}
}
