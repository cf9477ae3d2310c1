/*
 * Lists the storage's projects as toggles and lets the user add a project by name. The whole list
 * is rebuilt at start and whenever the storage reports an inserted project or a change of current
 * project. Switching a project's toggle on raises OnProjectItemSelected with that project.
 */
using System;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Storage;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.Syverio.UI
{
    /// <summary>
    /// The storage's projects, one toggle each (on for the current one), and the making of a project from a name.
    /// </summary>
    public class ProjectManagerGUI : MonoBehaviour
    {
        [SerializeField]
        private Transform m_ProjectList;

        [SerializeField]
        private Toggle m_ProjectItemPrefab;

        [SerializeField]
        private InputField m_NewProjectName;

        [SerializeField]
        private Button m_NewProjectButton;

        /// <summary>
        /// A project's toggle was turned on.
        /// </summary>
        public event Action<IProject> OnProjectItemSelected;

        private static AbstractTakeStorage Storage => MonoBehaviourSingleton<AbstractTakeStorage>.Instance;

        private void Start()
        {
            m_NewProjectButton.onClick.AddListener(CreateProject);
            Storage.OnProjectInserted += Refresh;
            Storage.OnCurrentProjectChanged += Refresh;
            Refresh(null);
        }

        private void OnDestroy()
        {
            // Skips unsubscribing when the storage singleton no longer exists, so the order of
            // teardown doesn't throw here.
            if (!MonoBehaviourSingleton<AbstractTakeStorage>.Exists) return;
            Storage.OnProjectInserted -= Refresh;
            Storage.OnCurrentProjectChanged -= Refresh;
        }

        private void CreateProject()
        {
            string name = m_NewProjectName.text.Trim();
            // Whitespace-only names are ignored, and the field then keeps its text.
            if (name.Length == 0) return;
            m_NewProjectName.text = "";
            Storage.InsertProject(name);
        }

        private void Refresh(IProject _)
        {
            m_ProjectList.DestroyChildren();
            IProject current = Storage.CurrentProject;
            foreach (IProject project in Storage.GetProjects())
            {
                Toggle item = Instantiate(m_ProjectItemPrefab, m_ProjectList);
                // Slashes in the name become dashes for the object name only; the label keeps the
                // real name.
                item.name = project.Name.Replace('/', '-');
                item.gameObject.SetActive(true);
                item.GetComponentInChildren<Text>().text = project.Name;
                // Set without notify so that marking the current project raises no selection;
                // projects are matched by ID.
                item.SetIsOnWithoutNotify(current != null && current.ID == project.ID);
                item.onValueChanged.AddListener(on =>
                {
                    if (on) OnProjectItemSelected?.Invoke(project);
                });
            }
        }
    }
}
