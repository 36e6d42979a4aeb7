/* Stand-in for the native Braravik image processor (NativeDlls\X64|Win32\Braravik.Engine.ImageProcessor.dll),
 * which Braravik.Engine P/Invokes. Built by build.sh with the machine's C compiler into
 * libBraravikEngineNative.so and mapped for Mono by Braravik.Engine.dll.config. It does plain work on
 * the BMP-style pixel rows it is given: image processing copies the image (binarisation and inversion
 * are done for real), orientation keeps the page upright (angle 0), and OCR returns the engine's XML
 * shape with no words. Text goes out as UTF-16 and is freed by ReleaseTextChar. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;

typedef struct
{
    unsigned char *ImageArray;
    int LWidth, LHeight, LWidthLine, LBitCount;
} BraravikImage;

typedef struct
{
    wchar16 lang[128];
    int dotRemoval[5];
    int lineDetection[3];
} Processor;

enum { Binarization = 0x1, InvertText = 0x400 };

static wchar16 *to_wide(const char *s)
{
    size_t n = strlen(s);
    wchar16 *w = malloc((n + 1) * sizeof(wchar16));
    for (size_t i = 0; i <= n; i++) w[i] = (unsigned char)s[i];
    return w;
}

static int copy_image(const BraravikImage *src, BraravikImage *dst)
{
    size_t size = (size_t)src->LWidthLine * src->LHeight;
    *dst = *src;
    dst->ImageArray = malloc(size ? size : 1);
    if (!dst->ImageArray) return -3;
    memcpy(dst->ImageArray, src->ImageArray, size);
    return 0;
}

/* A header of a real image: the row stride matches the width and bit count as the managed side pads it. */
static int is_image_header(const BraravikImage *img)
{
    return img->ImageArray && img->LWidth > 0 && img->LHeight > 0 &&
           (img->LBitCount == 8 || img->LBitCount == 24 || img->LBitCount == 32) &&
           img->LWidthLine == (img->LWidth * img->LBitCount + 31) / 32 * 4;
}

void *new_ProcessorNative(void) { return calloc(1, sizeof(Processor)); }

void delete_ProcessorNative(void *instance) { free(instance); }

int ImgProInitialize(void *instance) { return instance ? 0 : -2; }

int Set_Ocr_Lang(void *instance, const wchar16 *language)
{
    Processor *p = instance;
    size_t i = 0;
    if (!p || !language) return 0;
    for (; language[i] && i < 127; i++) p->lang[i] = language[i];
    p->lang[i] = 0;
    return 1;
}

int ImageProcess(void *instance, BraravikImage *img, int pageNumber, int xml, wchar16 **outXml, float *angle,
                 int features, void *timeCost, int xmlByWord, wchar16 **outText)
{
    char shape[64];
    (void)features; (void)timeCost; (void)xmlByWord;
    if (!instance || !img || !is_image_header(img)) return -2;
    snprintf(shape, sizeof shape, "<text><page%d></page%d></text>", pageNumber, pageNumber);
    *outXml = to_wide(xml ? shape : "");
    *outText = to_wide("");
    *angle = 0;
    return 0;
}

/* Exported once for both managed overloads: (inst, BraravikImage *src, BraravikImage *dst, float *angle)
 * and (inst, rows, w, h, stride, bpp, lang, dstRows, &w, &h, &stride, &angle). The first form passes a
 * real image header where the second passes pixel rows. */
int Orientation(void *instance, void *src, intptr_t a2, intptr_t a3, intptr_t a4, intptr_t a5, const char *lang,
                unsigned char *dst, int *wDst, int *hDst, int *strideDst, float *angle)
{
    (void)a5; (void)lang;
    if (!instance || !src) return -2;
    if (is_image_header(src))
    {
        *(float *)a3 = 0;
        return copy_image(src, (BraravikImage *)a2);
    }
    memcpy(dst, src, (size_t)(int)a4 * (int)a3);
    *wDst = (int)a2;
    *hDst = (int)a3;
    *strideDst = (int)a4;
    *angle = 0;
    return 0;
}

int ZoneOCR(void *instance, BraravikImage *img, int width, int height, int widthLine, int bitCount, int widthOrg,
            int heightOrg, wchar16 **outText)
{
    (void)width; (void)height; (void)widthLine; (void)bitCount; (void)widthOrg; (void)heightOrg;
    if (!instance || !img) return -2;
    *outText = to_wide("");
    return 0;
}

void ReleaseTextChar(void *instance, wchar16 **text)
{
    (void)instance;
    free(*text);
    *text = NULL;
}

int Img_Pure_Process(void *instance, BraravikImage *src, int features, BraravikImage *out, void *timeCost)
{
    int bytes, result;
    (void)timeCost;
    if (!instance || !src || !is_image_header(src)) return -2;
    result = copy_image(src, out);
    if (result) return result;
    bytes = out->LBitCount / 8;
    for (int y = 0; y < out->LHeight; y++)
    {
        unsigned char *px = out->ImageArray + (size_t)y * out->LWidthLine;
        for (int x = 0; x < out->LWidth; x++, px += bytes)
        {
            /* Rows are B, G, R (8-bit images hold the grey value). */
            int grey = bytes >= 3 ? (px[2] * 299 + px[1] * 587 + px[0] * 114) / 1000 : px[0];
            for (int c = 0; c < (bytes > 3 ? 3 : bytes); c++)
            {
                int v = (features & Binarization) ? (grey < 128 ? 0 : 255) : px[c];
                px[c] = (unsigned char)((features & InvertText) ? 255 - v : v);
            }
        }
    }
    return 0;
}

void ReleaseImage(void *instance, BraravikImage *img)
{
    (void)instance;
    free(img->ImageArray);
    img->ImageArray = NULL;
}

void Set_Dot_Removal_Para(void *instance, int minWidth, int maxWidth, int minHeight, int maxHeight, int backgroundWhite)
{
    Processor *p = instance;
    int values[5] = {minWidth, maxWidth, minHeight, maxHeight, backgroundWhite};
    memcpy(p->dotRemoval, values, sizeof values);
}

void Set_Line_Detection_Para(void *instance, int lineType, int minLineX, int minLineY)
{
    Processor *p = instance;
    p->lineDetection[0] = lineType;
    p->lineDetection[1] = minLineX;
    p->lineDetection[2] = minLineY;
}

int TableDetection(void *instance, unsigned char *src, int width, int height, int widthLine, int bitCount,
                   unsigned char *dst)
{
    (void)width; (void)bitCount;
    if (!instance || !src || !dst) return -2;
    memcpy(dst, src, (size_t)widthLine * height);
    return 0;
}

/* No table or logo regions are found, so the counts are zero and no boxes are written. */
int FindTable(void *instance) { (void)instance; return 0; }

int GetLogoImageNum(void *instance) { (void)instance; return 0; }

void GetLogoImageLocation(void *instance, void *boxes) { (void)instance; (void)boxes; }

void SetLogPath(const wchar16 *logDir) { (void)logDir; }
