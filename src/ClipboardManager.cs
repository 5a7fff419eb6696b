/*
 * Exposes a static copy-to-clipboard entry point; the class keeps no state.
 */
using UnityEngine;


public class ClipboardManager
{
    public ClipboardManager()
    {}

	public static void CopyToClipboard(string input)
	{
	}
}
