/* Stand-in for Windows' user32.dll, which Mono has not: only SendNotifyMessage, called by
   RenderForm.WndProc after each frame. Under Mono the window keeps getting WM_PAINT while
   WndProc leaves it unvalidated, so the call has nothing left to do and reports success. */
int SendNotifyMessage(void *hWnd, int msg, void *wParam, void *lParam)
{
	return 1;
}
