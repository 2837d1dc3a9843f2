// Stand-in for the Facebook SDK (sign-in): the example-menu scaffolding (ConsoleBase, MenuBase, LogView) that the project's three copied SDK example menus build on.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
	public class ConsoleBase : MonoBehaviour
	{
		protected string Status { get; set; }
		protected string LastResponse { get; set; }

		protected bool Button(string label) { return GUILayout.Button(label); }

		/// <summary>Shows a reply: null, an error, a cancel or a success, each logged to LogView.</summary>
		protected void HandleResult(IResult result)
		{
			if (result == null) { LastResponse = "Null Response"; Status = "Error - Null Response"; }
			else if (!string.IsNullOrEmpty(result.Error)) { LastResponse = "Error Response:\n" + result.Error; Status = "Error - Check log for details"; }
			else if (result.Cancelled) { LastResponse = "Cancelled Response:\n" + result.RawResult; Status = "Cancelled - Check log for details"; }
			else { LastResponse = "Success Response:\n" + result.RawResult; Status = "Success - Check log for details"; }
			LogView.AddLog(LastResponse);
		}

		/// <summary>The menu's draw hook, called from OnGUI.</summary>
		protected virtual void GetGui() { }

		protected void OnGUI()
		{
			GetGui();
			if (!string.IsNullOrEmpty(Status)) GUILayout.Label(Status);
		}
	}

	public abstract class MenuBase : ConsoleBase
	{
		protected abstract override void GetGui();
	}

	public class LogView : ConsoleBase
	{
		static readonly List<string> sLines = new List<string>();
		public static IReadOnlyList<string> Lines { get { return sLines; } }

		public static void AddLog(string log)
		{
			sLines.Add(log);
			Debug.Log("LogView: " + log);
		}
	}
}
