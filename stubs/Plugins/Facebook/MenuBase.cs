// Stand-in for the Facebook SDK example scenes' MenuBase: an IMGUI page that draws GetGui and logs each result.
using UnityEngine;

namespace Facebook.Unity.Example
{
	internal abstract class MenuBase : MonoBehaviour
	{
		protected abstract void GetGui();

		protected void OnGUI()
		{
			GetGui();
		}

		protected bool Button(string label)
		{
			return GUILayout.Button(label);
		}

		protected void LabelAndTextField(string label, ref string text)
		{
		}

		protected void HandleResult(IResult result)
		{
			Debug.Log("FB example result: " + (result.Error ?? result.RawResult));
		}
	}
}
