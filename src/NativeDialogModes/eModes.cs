/*
 * Two dialog modes: WEBVIEW_DIALOG_MODE is 0, FAST_APP_SWITCH_SHARE_DIALOG is 1.
 */
using UnityEngine;

namespace NativeDialogModes 
{
	public enum eModes 
	{
		WEBVIEW_DIALOG_MODE = 0,
		FAST_APP_SWITCH_SHARE_DIALOG
	};
}
