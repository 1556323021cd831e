/*
 * Stand-in for the Windows API functions that branelor calls through WinApi (kernel32.dll,
 * shlwapi.dll and urlmon.dll), for Mono on Linux: branelor.dll.config maps those DLLs to the
 * library built from this file. Only the functions branelor calls are here. Strings arrive as
 * UTF-8 (CharSet.Auto under Mono), except FindMimeFromData's, which are UTF-16.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <sched.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

/* ---- timing and threads ---- */

int QueryPerformanceFrequency(int64_t *frequency)
{
	*frequency = 1000000000LL; /* the counter counts nanoseconds */
	return 1;
}

int QueryPerformanceCounter(int64_t *count)
{
	struct timespec ts;
	if (clock_gettime(CLOCK_MONOTONIC, &ts) != 0)
		return 0;
	*count = (int64_t)ts.tv_sec * 1000000000LL + ts.tv_nsec;
	return 1;
}

void *GetCurrentThread(void)
{
	return (void *)(intptr_t)-2; /* the pseudo-handle that means "the calling thread" */
}

uintptr_t SetThreadAffinityMask(void *thread, uintptr_t mask)
{
	cpu_set_t old_set, new_set;
	uintptr_t old_mask = 0;
	(void)thread;
	if (sched_getaffinity(0, sizeof old_set, &old_set) != 0)
		return 0;
	CPU_ZERO(&new_set);
	for (int cpu = 0; cpu < (int)(8 * sizeof mask); cpu++) {
		if (CPU_ISSET(cpu, &old_set))
			old_mask |= (uintptr_t)1 << cpu;
		if (mask & ((uintptr_t)1 << cpu))
			CPU_SET(cpu, &new_set);
	}
	if (sched_setaffinity(0, sizeof new_set, &new_set) != 0)
		return 0;
	return old_mask;
}

/* ---- INI files: [section] lines, key=value lines, ';' comments, names without case ---- */

typedef struct {
	char **lines;
	int count;
} ini_file;

static void ini_free(ini_file *ini)
{
	for (int i = 0; i < ini->count; i++)
		free(ini->lines[i]);
	free(ini->lines);
	ini->lines = NULL;
	ini->count = 0;
}

static void ini_insert(ini_file *ini, int at, const char *text)
{
	ini->lines = realloc(ini->lines, (ini->count + 1) * sizeof(char *));
	memmove(ini->lines + at + 1, ini->lines + at, (ini->count - at) * sizeof(char *));
	ini->lines[at] = strdup(text);
	ini->count++;
}

/* A missing file reads as an empty one; returns 0 when there is no file. */
static int ini_load(const char *path, ini_file *ini)
{
	char buffer[4096];
	FILE *f = fopen(path, "r");
	ini->lines = NULL;
	ini->count = 0;
	if (!f)
		return 0;
	while (fgets(buffer, sizeof buffer, f)) {
		buffer[strcspn(buffer, "\r\n")] = '\0';
		ini_insert(ini, ini->count, buffer);
	}
	fclose(f);
	return 1;
}

static int ini_save(const char *path, ini_file *ini)
{
	FILE *f = fopen(path, "w");
	if (!f)
		return 0;
	for (int i = 0; i < ini->count; i++)
		fprintf(f, "%s\r\n", ini->lines[i]);
	return fclose(f) == 0;
}

static const char *skip_spaces(const char *s)
{
	while (*s == ' ' || *s == '\t')
		s++;
	return s;
}

/* Copies the name of a "[name]" line into name and returns 1; 0 for any other line. */
static int section_name(const char *line, char *name, size_t size)
{
	const char *start = skip_spaces(line), *end;
	if (*start != '[' || !(end = strchr(start, ']')))
		return 0;
	start = skip_spaces(start + 1);
	while (end > start && (end[-1] == ' ' || end[-1] == '\t'))
		end--;
	snprintf(name, size, "%.*s", (int)(end - start), start);
	return 1;
}

/* The value of a "key=value" line when its key is key (any key when key is NULL), else NULL. */
static const char *entry_value(const char *line, const char *key)
{
	const char *start = skip_spaces(line), *equals = strchr(start, '='), *end;
	if (*start == ';' || *start == '[' || !equals)
		return NULL;
	end = equals;
	while (end > start && (end[-1] == ' ' || end[-1] == '\t'))
		end--;
	if (key && (strlen(key) != (size_t)(end - start) || strncasecmp(start, key, end - start) != 0))
		return NULL;
	return skip_spaces(equals + 1);
}

/* The line index of [section], or -1; *end is set to the line after the section's last line. */
static int find_section(ini_file *ini, const char *section, int *end)
{
	char name[1024];
	for (int i = 0; i < ini->count; i++) {
		if (section_name(ini->lines[i], name, sizeof name) && strcasecmp(name, section) == 0) {
			int j = i + 1;
			while (j < ini->count && !section_name(ini->lines[j], name, sizeof name))
				j++;
			*end = j;
			return i;
		}
	}
	return -1;
}

/* Copies text into buffer, cut to fit size characters with its terminator; returns the length copied. */
static uint32_t copy_cut(char *buffer, uint32_t size, const char *text)
{
	size_t length = strlen(text);
	if (size == 0)
		return 0;
	if (length > size - 1)
		length = size - 1;
	memcpy(buffer, text, length);
	buffer[length] = '\0';
	return (uint32_t)length;
}

uint32_t GetPrivateProfileString(const char *section, const char *key, const char *fallback,
                                 char *buffer, uint32_t size, const char *path)
{
	ini_file ini;
	int end, start;
	const char *value = fallback ? fallback : "";
	uint32_t copied;
	ini_load(path, &ini);
	if ((start = find_section(&ini, section, &end)) != -1) {
		for (int i = start + 1; i < end; i++) {
			const char *found = entry_value(ini.lines[i], key);
			if (found) {
				value = found;
				break;
			}
		}
	}
	copied = copy_cut(buffer, size, value);
	ini_free(&ini);
	return copied;
}

/* Creates the file, section and key as needed; a NULL value deletes the key. */
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
	ini_file ini;
	int end, start, found = -1, last = -1, ok;
	size_t length = strlen(key) + (value ? strlen(value) : 0) + 2;
	char *line = malloc(length);
	snprintf(line, length, "%s=%s", key, value ? value : "");
	ini_load(path, &ini);
	if ((start = find_section(&ini, section, &end)) == -1) {
		if (value) {
			size_t header_length = strlen(section) + 3;
			char *header = malloc(header_length);
			snprintf(header, header_length, "[%s]", section);
			ini_insert(&ini, ini.count, header);
			ini_insert(&ini, ini.count, line);
			free(header);
		}
	} else {
		for (int i = start + 1; i < end; i++) {
			if (*skip_spaces(ini.lines[i]) != '\0')
				last = i;
			if (found == -1 && entry_value(ini.lines[i], key))
				found = i;
		}
		if (found != -1) {
			free(ini.lines[found]);
			if (value) {
				ini.lines[found] = strdup(line);
			} else {
				memmove(ini.lines + found, ini.lines + found + 1, (ini.count - found - 1) * sizeof(char *));
				ini.count--;
			}
		} else if (value) {
			ini_insert(&ini, (last == -1 ? start : last) + 1, line);
		}
	}
	ok = ini_save(path, &ini);
	ini_free(&ini);
	free(line);
	return ok;
}

/* Appends item and its terminator; returns 0 once the buffer (size, with the final terminator) is full. */
static int append_item(char *buffer, uint32_t size, uint32_t *used, const char *item)
{
	size_t length = strlen(item);
	if (*used + length + 2 > size) {
		uint32_t room = size >= 2 ? size - 2 : 0;
		if (*used < room)
			memcpy(buffer + *used, item, room - *used);
		if (size >= 2) {
			buffer[size - 2] = '\0';
			buffer[size - 1] = '\0';
		}
		*used = room;
		return 0;
	}
	memcpy(buffer + *used, item, length + 1);
	*used += length + 1;
	buffer[*used] = '\0';
	return 1;
}

/* Fills "k=v\0k2=v2\0\0"; returns the length without the final terminator, size-2 when cut short. */
uint32_t GetPrivateProfileSection(const char *section, char *buffer, uint32_t size, const char *path)
{
	ini_file ini;
	int end, start;
	uint32_t used = 0;
	if (size > 0)
		buffer[0] = '\0';
	ini_load(path, &ini);
	if ((start = find_section(&ini, section, &end)) != -1) {
		for (int i = start + 1; i < end; i++) {
			if (entry_value(ini.lines[i], NULL) && !append_item(buffer, size, &used, skip_spaces(ini.lines[i])))
				break;
		}
	}
	ini_free(&ini);
	return used;
}

/* Fills "name\0name2\0\0" in the same way. */
uint32_t GetPrivateProfileSectionNames(char *buffer, uint32_t size, const char *path)
{
	ini_file ini;
	char name[1024];
	uint32_t used = 0;
	if (size > 0)
		buffer[0] = '\0';
	ini_load(path, &ini);
	for (int i = 0; i < ini.count; i++) {
		if (section_name(ini.lines[i], name, sizeof name) && !append_item(buffer, size, &used, name))
			break;
	}
	ini_free(&ini);
	return used;
}

/* ---- shlwapi ---- */

/* Fits path into max characters (terminator included) by putting "..." in place of its middle,
 * keeping the file name with its separator. */
int PathCompactPathEx(char *out, const char *path, uint32_t max, uint32_t flags)
{
	size_t length = strlen(path), name_length, head;
	const char *name = strrchr(path, '\\');
	(void)flags;
	if (max == 0)
		return 0;
	if (length < max) {
		memcpy(out, path, length + 1);
		return 1;
	}
	if (!name)
		name = path;
	name_length = strlen(name);
	if (name_length + 3 < max) {
		head = max - 1 - 3 - name_length;
		memcpy(out, path, head);
		memcpy(out + head, "...", 3);
		memcpy(out + head + 3, name, name_length + 1);
	} else {
		head = max > 4 ? max - 4 : 0;
		memcpy(out, name, head);
		snprintf(out + head, max - head, "...");
	}
	return 1;
}

/* ---- urlmon ---- */

static int starts_with(const unsigned char *data, uint32_t size, const char *prefix, int ignore_case)
{
	size_t length = strlen(prefix);
	if (size < length)
		return 0;
	return ignore_case ? strncasecmp((const char *)data, prefix, length) == 0 : memcmp(data, prefix, length) == 0;
}

static const char *sniff(const unsigned char *data, uint32_t size)
{
	static const char *html_starts[] = { "<!doctype html", "<html", "<head", "<body", "<title", "<script", "<!--" };
	uint32_t skip = 0, i;
	if (starts_with(data, size, "\x89PNG\r\n\x1a\n", 0))
		return "image/png";
	if (starts_with(data, size, "GIF87a", 0) || starts_with(data, size, "GIF89a", 0))
		return "image/gif";
	if (starts_with(data, size, "\xff\xd8\xff", 0))
		return "image/jpeg";
	if (starts_with(data, size, "BM", 0))
		return "image/bmp";
	if (starts_with(data, size, "%PDF-", 0))
		return "application/pdf";
	if (starts_with(data, size, "\xef\xbb\xbf", 0))
		skip = 3;
	while (skip < size && isspace(data[skip]))
		skip++;
	for (i = 0; i < sizeof html_starts / sizeof html_starts[0]; i++) {
		if (starts_with(data + skip, size - skip, html_starts[i], 1))
			return "text/html";
	}
	for (i = 0; i < size; i++) {
		if (data[i] < 0x20 && !isspace(data[i]))
			return "application/octet-stream";
	}
	return "text/plain";
}

/* Hands back the sniffed MIME type as a UTF-16 string allocated with malloc, which Mono's
 * Marshal.FreeCoTaskMem frees. */
uint32_t FindMimeFromData(void *bind_context, const uint16_t *url, const unsigned char *data, uint32_t size,
                          const uint16_t *proposed, uint32_t flags, uint16_t **mime_out, uint32_t reserved)
{
	const char *mime = sniff(data, data ? size : 0);
	size_t length = strlen(mime);
	(void)bind_context; (void)url; (void)proposed; (void)flags; (void)reserved;
	*mime_out = malloc((length + 1) * sizeof(uint16_t));
	if (!*mime_out)
		return 0x8007000EU; /* E_OUTOFMEMORY */
	for (size_t i = 0; i <= length; i++)
		(*mime_out)[i] = (uint16_t)mime[i];
	return 0;
}
