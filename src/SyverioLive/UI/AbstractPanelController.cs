/*
 * Manages a panel whose open state is its GameObject's active flag. Open instantiates a prefab or
 * takes a given transform, closes any current panel, activates the panel and parents the new
 * content under Content. Close deactivates the panel and clears the children of Content.
 * Subclasses can redirect Content or change how opening and closing happen, and SwitchPanel
 * toggles between the two.
 */
using UnityEngine;

namespace CYTATOR.SyverioLive.UI
{
    public class AbstractPanelController : MonoBehaviour
    {
        public bool Opened
        {
            get { return gameObject.activeSelf; }
            protected set { gameObject.SetActive(value); }
        }

        public virtual Transform Content
        {
            get { return transform; }
        }

        public PrefabType Open<PrefabType>(PrefabType guiPrefab) where PrefabType : Component
        {
            PrefabType panel = Instantiate(guiPrefab);
            Open(panel.transform);
            return panel;
        }

        public GameObject Open(GameObject guiPrefab)
        {
            GameObject panel = Instantiate(guiPrefab);
            Open(panel.transform);
            return panel;
        }

        /// <summary>
        /// Close runs before SetParent, so the incoming transform is not among the destroyed
        /// children unless it already sat under Content; passing false to SetParent keeps its local
        /// position, rotation and scale values.
        /// </summary>
        public virtual void Open(Transform transform)
        {
            if (Opened)
                Close();

            Opened = true;
            transform.SetParent(Content, false);
        }

        public virtual void Close()
        {
            Opened = false;
            Content.DestroyChildren();
        }

        public void SwitchPanel<PrefabType>(PrefabType guiPrefab) where PrefabType : Component
        {
            if (Opened)
                Close();
            else
                Open(guiPrefab);
        }

        public void SwitchPanel(GameObject guiPrefab)
        {
            if (Opened)
                Close();
            else
                Open(guiPrefab);
        }

        public void SwitchPanel(Transform transform)
        {
            if (Opened)
                Close();
            else
                Open(transform);
        }
    }
}
