/* Stand-in for the native Braravik PDF writer (NativeDlls\X64|Win32\Braravik.Engine.Pdf.dll), which
 * Braravik.Engine P/Invokes. Built by build.sh into libBraravikEngineNative.so with the image
 * processor stand-in. Both exports write a plain PDF with one page per JPEG path: the JPEG is embedded
 * as is (DCTDecode), the page is sized from its pixels and density and turned by the page's rotation.
 * The text layer, masking, highlighting and password are not written. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;

typedef struct
{
    unsigned char *data;
    long size;
    int width, height, components;
    double dpiX, dpiY;
} Jpeg;

static char *to_utf8(const wchar16 *w)
{
    size_t n = 0, o = 0;
    while (w[n]) n++;
    char *s = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++)
    {
        unsigned c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
            s[o++] = (char)(0xF0 | c >> 18);
            s[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
        }
        else if (c >= 0x800) s[o++] = (char)(0xE0 | c >> 12);
        if (c >= 0x800) s[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
        else if (c >= 0x80) s[o++] = (char)(0xC0 | c >> 6);
        s[o++] = (char)(c >= 0x80 ? 0x80 | (c & 0x3F) : c);
    }
    s[o] = 0;
    return s;
}

/* Reads the file and finds its size (SOFn) and density (JFIF APP0); 300 dpi when none is given. */
static int read_jpeg(const wchar16 *path, Jpeg *jpg)
{
    char *name = to_utf8(path);
    FILE *f = fopen(name, "rb");
    free(name);
    if (!f) return 0;
    fseek(f, 0, SEEK_END);
    jpg->size = ftell(f);
    fseek(f, 0, SEEK_SET);
    jpg->data = malloc(jpg->size ? jpg->size : 1);
    if (fread(jpg->data, 1, jpg->size, f) != (size_t)jpg->size) jpg->size = 0;
    fclose(f);
    jpg->width = jpg->height = 0;
    jpg->dpiX = jpg->dpiY = 300;
    unsigned char *d = jpg->data;
    for (long i = 2; i + 9 < jpg->size && d[i] == 0xFF;)
    {
        int marker = d[i + 1], length = d[i + 2] << 8 | d[i + 3];
        if (marker == 0xE0 && !memcmp(d + i + 4, "JFIF", 4) && d[i + 11] == 1)
        {
            int x = d[i + 12] << 8 | d[i + 13], y = d[i + 14] << 8 | d[i + 15];
            if (x > 0 && y > 0) { jpg->dpiX = x; jpg->dpiY = y; }
        }
        else if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
        {
            jpg->height = d[i + 5] << 8 | d[i + 6];
            jpg->width = d[i + 7] << 8 | d[i + 8];
            jpg->components = d[i + 9];
            break;
        }
        i += 2 + length;
    }
    return jpg->width > 0 && jpg->height > 0;
}

static int write_pdf(const wchar16 *outputPath, const wchar16 **imagePaths, const char **rotations, int count)
{
    if (!outputPath || !imagePaths || count <= 0) return 0;
    char *name = to_utf8(outputPath);
    FILE *f = fopen(name, "wb");
    free(name);
    if (!f) return 0;
    long *offsets = calloc(3 + 3 * (size_t)count, sizeof(long));
    int ok = 1, objects = 2 + 3 * count;
    fputs("%PDF-1.4\n%\xE2\xE3\xCF\xD3\n", f);
    offsets[1] = ftell(f);
    fputs("1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n", f);
    offsets[2] = ftell(f);
    fputs("2 0 obj\n<< /Type /Pages /Kids [", f);
    for (int i = 0; i < count; i++) fprintf(f, " %d 0 R", 3 + 3 * i);
    fprintf(f, " ] /Count %d >>\nendobj\n", count);
    for (int i = 0; i < count && ok; i++)
    {
        Jpeg jpg;
        int page = 3 + 3 * i, rotation = rotations && rotations[i] ? atoi(rotations[i]) : 0;
        char content[128];
        if (!imagePaths[i] || !read_jpeg(imagePaths[i], &jpg))
        {
            ok = 0;
            break;
        }
        double w = jpg.width * 72.0 / jpg.dpiX, h = jpg.height * 72.0 / jpg.dpiY;
        int length = snprintf(content, sizeof content, "q %.2f 0 0 %.2f 0 0 cm /Im0 Do Q", w, h);
        offsets[page] = ftell(f);
        fprintf(f, "%d 0 obj\n<< /Type /Page /Parent 2 0 R /MediaBox [0 0 %.2f %.2f] /Rotate %d "
                   "/Resources << /XObject << /Im0 %d 0 R >> >> /Contents %d 0 R >>\nendobj\n",
                page, w, h, rotation % 90 == 0 ? rotation : 0, page + 2, page + 1);
        offsets[page + 1] = ftell(f);
        fprintf(f, "%d 0 obj\n<< /Length %d >>\nstream\n%s\nendstream\nendobj\n", page + 1, length, content);
        offsets[page + 2] = ftell(f);
        fprintf(f, "%d 0 obj\n<< /Type /XObject /Subtype /Image /Width %d /Height %d /ColorSpace /%s "
                   "/BitsPerComponent 8 /Filter /DCTDecode /Length %ld >>\nstream\n",
                page + 2, jpg.width, jpg.height,
                jpg.components == 1 ? "DeviceGray" : jpg.components == 4 ? "DeviceCMYK" : "DeviceRGB", jpg.size);
        fwrite(jpg.data, 1, jpg.size, f);
        fputs("\nendstream\nendobj\n", f);
        free(jpg.data);
    }
    if (ok)
    {
        long xref = ftell(f);
        fprintf(f, "xref\n0 %d\n0000000000 65535 f \n", objects + 1);
        for (int i = 1; i <= objects; i++) fprintf(f, "%010ld 00000 n \n", offsets[i]);
        fprintf(f, "trailer\n<< /Size %d /Root 1 0 R >>\nstartxref\n%ld\n%%%%EOF\n", objects + 1, xref);
    }
    free(offsets);
    fclose(f);
    return ok;
}

void *new_PdfCreator(void) { return calloc(1, 1); }

void delete_PdfCreator(void *instance) { free(instance); }

int Generate_SearchablePdf(void *instance, const wchar16 *outputPath, const wchar16 **imagePaths,
                           const char **rotations, int *widths, int *heights, const wchar16 **pageXml, int count,
                           const wchar16 *maskedList, int maskColor, const wchar16 *highlightList,
                           const wchar16 *highlightPath, char langOptions, const wchar16 *password, int ratio,
                           int withImage, int flagLog)
{
    (void)widths; (void)heights; (void)pageXml; (void)maskedList; (void)maskColor; (void)highlightList;
    (void)highlightPath; (void)langOptions; (void)password; (void)ratio; (void)withImage; (void)flagLog;
    return instance ? write_pdf(outputPath, imagePaths, rotations, count) : 0;
}

int Generate_NonSearchablePdf(void *instance, const wchar16 *outputPath, const wchar16 **imagePaths,
                              const char **rotations, int *widths, int *heights, int count,
                              const wchar16 *password, int flagLog)
{
    (void)widths; (void)heights; (void)password; (void)flagLog;
    return instance ? write_pdf(outputPath, imagePaths, rotations, count) : 0;
}
