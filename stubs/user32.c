/*
 * Stand-in for Windows' user32 and the messenger's windows, for running the plug-in where
 * neither exists. It exports only the entry points that the plug-in calls. The stand-in
 * messenger takes the display name and personal message that the plug-in sends, prints them,
 * and keeps them for MessengerDisplayName and MessengerPersonalMessage. The foreground window
 * is handle 0, the handle that Mono gives every process's main window, titled by the
 * environment variable FOREGROUND_TITLE.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define HWND_BROADCAST 65535
#define WM_COPYDATA 74
#define MESSENGER_WINDOW 0x1001

static char messages[64][256];
static int message_count;
static char display_name[1024];
static char personal_message[2048];

struct copydata {
	int32_t dwData;
	int32_t cbData;
	const uint16_t *lpData;
};

/* Writes count UTF-16 units as UTF-8, at most size - 1 bytes, and ends them with a NUL. */
static void utf16_to_utf8(const uint16_t *src, size_t count, char *dst, size_t size)
{
	size_t n = 0;
	for (size_t i = 0; i < count && src[i] != 0; i++) {
		uint32_t c = src[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < count && src[i + 1] >= 0xDC00 && src[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (src[++i] - 0xDC00);
		char b[4];
		int len;
		if (c < 0x80) { b[0] = c; len = 1; }
		else if (c < 0x800) { b[0] = 0xC0 | c >> 6; b[1] = 0x80 | (c & 0x3F); len = 2; }
		else if (c < 0x10000) { b[0] = 0xE0 | c >> 12; b[1] = 0x80 | (c >> 6 & 0x3F); b[2] = 0x80 | (c & 0x3F); len = 3; }
		else { b[0] = 0xF0 | c >> 18; b[1] = 0x80 | (c >> 12 & 0x3F); b[2] = 0x80 | (c >> 6 & 0x3F); b[3] = 0x80 | (c & 0x3F); len = 4; }
		if (n + len >= size)
			break;
		memcpy(dst + n, b, len);
		n += len;
	}
	dst[n] = 0;
}

unsigned int RegisterWindowMessageA(const char *name)
{
	int i;
	for (i = 0; i < message_count; i++)
		if (strcmp(messages[i], name) == 0)
			return 0xC000 + i;
	snprintf(messages[message_count], sizeof messages[0], "%s", name);
	return 0xC000 + message_count++;
}

intptr_t FindWindowExA(intptr_t parent, intptr_t after, const char *class_name, const char *title)
{
	if ((int32_t)parent == 0 && (int32_t)after == 0 && class_name && strcmp(class_name, "MsnMsgrUIManager") == 0)
		return MESSENGER_WINDOW;
	return 0;
}

/* The personal message: fields split by backslash and zero, an empty one, the category,
   "1" or "0", a format with {0} {1} {2}, its three values, then WMContentID. */
static void set_personal_message(const struct copydata *data)
{
	static char text[4096];
	char *field[8] = {0};
	char *p = text;
	int n = 0;

	utf16_to_utf8(data->lpData, data->cbData / 2, text, sizeof text);
	while (n < 8) {
		field[n++] = p;
		p = strstr(p, "\\0");
		if (!p)
			break;
		*p = 0;
		p += 2;
	}
	if (n < 7 || strcmp(field[2], "1") != 0) {
		personal_message[0] = 0;
		printf("personal message: (none)\n");
	} else {
		size_t size = sizeof personal_message, len = snprintf(personal_message, size, "[%s] ", field[1]);
		for (const char *f = field[3]; *f && len < size - 1; f++) {
			if (f[0] == '{' && f[1] >= '0' && f[1] <= '2' && f[2] == '}') {
				len += snprintf(personal_message + len, size - len, "%s", field[4 + f[1] - '0']);
				f += 2;
			} else
				personal_message[len++] = *f;
		}
		personal_message[len < size ? len : size - 1] = 0;
		printf("personal message: %s\n", personal_message);
	}
	fflush(stdout);
}

int SendMessageA(intptr_t window, intptr_t msg, intptr_t wparam, intptr_t lparam)
{
	if ((int32_t)window == HWND_BROADCAST && (uint32_t)msg == RegisterWindowMessageA("MessengerPlus_SetName")) {
		utf16_to_utf8((const uint16_t *)wparam, (size_t)-1, display_name, sizeof display_name);
		printf("name: %s\n", display_name);
		fflush(stdout);
		return 1;
	}
	if ((int32_t)window == MESSENGER_WINDOW && (uint32_t)msg == WM_COPYDATA) {
		const struct copydata *data = (const struct copydata *)lparam;
		if (data->dwData == 1351) {
			set_personal_message(data);
			return 1;
		}
	}
	return 0;
}

intptr_t GetForegroundWindow(void)
{
	return 0;
}

int GetWindowText(intptr_t window, char *text, int size)
{
	const char *title = getenv("FOREGROUND_TITLE");
	if ((int32_t)window != 0 || !title || size <= 0)
		return 0;
	snprintf(text, size, "%s", title);
	return strlen(text);
}

const char *MessengerDisplayName(void)
{
	return display_name;
}

const char *MessengerPersonalMessage(void)
{
	return personal_message;
}
