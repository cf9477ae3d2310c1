/*
 * Lists the current project's takes as items, each with a select toggle and a replay button. The
 * list is rebuilt and the selection cleared whenever the storage inserts a take or changes
 * project. The toggles act as a single choice: turning one on selects its take and turns the
 * others off without raising their events.
 */
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.Storage;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.Syverio.UI
{
    /// <summary>
    /// The takes of the current project, one item each; one of them may be selected.
    /// </summary>
    public class TakesManagerGUI : MonoBehaviour
    {
        [SerializeField]
        private Transform m_TakeList;

        [SerializeField]
        private TakeItem m_TakeItemPrefab;

        public ITake SelectedTake { get; private set; }

        private static AbstractTakeStorage Storage => MonoBehaviourSingleton<AbstractTakeStorage>.Instance;

        private void Start()
        {
            Storage.OnTakeInserted += Refresh;
            Storage.OnCurrentProjectChanged += Refresh;
            Refresh(null);
        }

        private void OnDestroy()
        {
            if (!MonoBehaviourSingleton<AbstractTakeStorage>.Exists) return;
            Storage.OnTakeInserted -= Refresh;
            Storage.OnCurrentProjectChanged -= Refresh;
        }

        private void Refresh(object _)
        {
            m_TakeList.DestroyChildren();
            // The items are destroyed just above, so a kept selection would point at a take no
            // longer shown.
            SelectedTake = null;
            foreach (ITake take in Storage.GetTakes())
            {
                TakeItem item = Instantiate(m_TakeItemPrefab, m_TakeList);
                item.name = take.Name.Replace('/', '-');
                item.gameObject.SetActive(true);
                item.SetUp(take, Select);
            }
        }

        private void Select(TakeItem selected, bool on)
        {
            // Turning off the selected item's toggle leaves nothing selected; an off from any
            // other item keeps the selection.
            if (on) SelectedTake = selected.Take;
            else if (SelectedTake == selected.Take) SelectedTake = null;

            // Resyncs every toggle without notify, so this doesn't call back into Select.
            foreach (TakeItem item in m_TakeList.GetComponentsInChildren<TakeItem>())
                item.SelectToggle.SetIsOnWithoutNotify(item.Take == SelectedTake);
        }
    }

    /// <summary>
    /// A take of the list: its name, its selection toggle and its replay button.
    /// </summary>
    public class TakeItem : MonoBehaviour
    {
        [SerializeField]
        private Text m_NameText;

        [SerializeField]
        private Button m_ReplayButton;

        public Toggle SelectToggle;

        public ITake Take { get; private set; }

        internal void SetUp(ITake take, System.Action<TakeItem, bool> onSelected)
        {
            Take = take;
            m_NameText.text = take.Name;
            // Starts off silently so that the new item raises no selection.
            SelectToggle.SetIsOnWithoutNotify(false);
            SelectToggle.onValueChanged.AddListener(on => onSelected(this, on));
            m_ReplayButton.onClick.AddListener(StartReplay);
        }

        /// <summary>
        /// Subclasses may override this; the default asks the take manager to replay by the take's
        /// ID.
        /// </summary>
        protected virtual void StartReplay()
        {
            MonoBehaviourSingleton<TakeManager>.Instance.StartReplay(Take.ID);
        }
    }
}
