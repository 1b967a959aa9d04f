/*
 * Returns an empty version string in the editor and on devices alike.
 */
using UnityEngine;

public class BundleVersion {
    public static string AsString () {
		if (Application.isEditor) {
			return string.Empty;
		}

		return string.Empty;
    }
}
