/* Stand-in for Windows' user32 under Mono: the two calls of NativeMethods (built as libuser32.so).
 * RegisterWindowMessage gives every process the same id in 0xC000-0xFFFF for the same name;
 * PostMessage has no windows to post to here and reports success. */
int RegisterWindowMessage(const char *name)
{
	unsigned int h = 2166136261u; /* FNV-1a */
	while (*name)
		h = (h ^ (unsigned char)*name++) * 16777619u;
	return 0xC000 + (int)(h % 0x4000);
}

int PostMessage(void *hwnd, int msg, void *wparam, void *lparam)
{
	return 1;
}
