// Stand-in for Unity's UI widgets (UnityEngine.UI, only what the game calls): records the values set, nothing draws.
using UnityEngine.Events;

namespace UnityEngine
{
	public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Selectable : MonoBehaviour
	{
		// Not Unity's: the one last selected (what the EventSystem would hold), for the host to read.
		public static Selectable StandInSelected { get; private set; }
		// As the EventSystem does: the old selection hears OnDeselect, the new one OnSelect (the game's handlers take no argument).
		public void Select()
		{
			Selectable old = StandInSelected;
			if (old == this) return;
			StandInSelected = this;
			if (old) old.gameObject.SendMessage("OnDeselect", null, SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessage("OnSelect", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable { }

	public class CanvasScaler : MonoBehaviour
	{
		public float scaleFactor { get; set; } = 1f;
	}
}
