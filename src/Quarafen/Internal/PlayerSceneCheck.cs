/*
 * Editor-side check. Unless the saved user configuration sets suppressPlayerWarning, it asks
 * BuildSettingsContainsPlayer and calls ShowWarning when that returns false.
 */
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Quarafen.Internal;

namespace Quarafen.Internal {
	public static class PlayerSceneCheck {
		public static void CheckPlayerScene() {
			if (UserConfiguration.EditorLoadFileOrDefault().suppressPlayerWarning)
				return;

			if (!BuildSettingsContainsPlayer()) {
				ShowWarning();
			}
		}

		private static void ShowWarning() {
		}

		private static bool BuildSettingsContainsPlayer() {
			return false;
		}
	}
}
