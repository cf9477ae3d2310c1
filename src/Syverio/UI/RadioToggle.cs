using UnityEngine.UI;

namespace CYTATOR.Syverio.UI
{
    /// <summary>
    /// A toggle drawn as a radio button.
    /// </summary>
    public class RadioToggle : Toggle
    {
    }
}
