/* Stand-in for the three gdi32.dll calls GlyphMetrics makes, for Mono on Linux.
   Under Mono the HDC is libgdiplus' GpGraphics and the HFONT its GpFont; the
   glyph is measured by FreeType in the file fontconfig matches for that font. */
#include <pthread.h>
#include <stdint.h>
#include <fontconfig/fontconfig.h>
#include <ft2build.h>
#include FT_FREETYPE_H

int GdipGetFamily(void *font, void **family);
int GdipGetFamilyName(void *family, uint16_t name[32], uint16_t lang);
int GdipDeleteFontFamily(void *family);
int GdipGetFontStyle(void *font, int *style);
int GdipGetFontSize(void *font, float *size);
int GdipGetFontUnit(void *font, int *unit);

typedef struct { int32_t blackBoxX, blackBoxY, originX, originY; int16_t cellIncX, cellIncY; } GLYPHMETRICS;

static struct { void *hdc, *obj; } sel[64];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void *selected(void *hdc, int set, void *obj)
{
	int i, n = -1;
	void *old = 0;

	pthread_mutex_lock(&lock);
	for (i = 0; i < 64; i++)
		if (sel[i].obj && sel[i].hdc == hdc)
			break;
		else if (!sel[i].obj && n < 0)
			n = i;
	if (i == 64)
		i = n;
	if (i >= 0) {
		old = sel[i].obj;
		if (set) {
			sel[i].hdc = hdc;
			sel[i].obj = obj;
		}
	}
	pthread_mutex_unlock(&lock);
	return old;
}

void *SelectObject(void *hdc, void *obj)
{
	return selected(hdc, 1, obj);
}

int DeleteObject(void *obj)
{
	return 1; /* the Font owns its GpFont */
}

static FcPattern *pattern(void *font)
{
	static const double unitsPerInch[] = { 96, 96, 96, 72, 1, 300, 25.4 };
	void *family;
	uint16_t name[32] = { 0 };
	FcChar8 utf8[97], *p = utf8;
	int i, style = 0, unit = 2;
	float size = 0;
	FcPattern *pat = FcPatternCreate();

	if (GdipGetFamily(font, &family) == 0) {
		GdipGetFamilyName(family, name, 0);
		GdipDeleteFontFamily(family);
	}
	for (i = 0; i < 32 && name[i]; i++)
		p += FcUcs4ToUtf8(name[i], p);
	*p = 0;
	GdipGetFontStyle(font, &style);
	GdipGetFontSize(font, &size);
	GdipGetFontUnit(font, &unit);
	FcPatternAddString(pat, FC_FAMILY, utf8);
	FcPatternAddInteger(pat, FC_WEIGHT, style & 1 ? FC_WEIGHT_BOLD : FC_WEIGHT_REGULAR);
	FcPatternAddInteger(pat, FC_SLANT, style & 2 ? FC_SLANT_ITALIC : FC_SLANT_ROMAN);
	FcPatternAddDouble(pat, FC_PIXEL_SIZE, size * 96 / unitsPerInch[unit < 0 || unit > 6 ? 2 : unit]);
	return pat;
}

uint32_t GetGlyphOutline(void *hdc, uint32_t ch, uint32_t format, GLYPHMETRICS *gm,
	uint32_t size, void *buffer, const void *mat2)
{
	void *font = selected(hdc, 0, 0);
	FcPattern *pat, *match;
	FcResult res;
	FcChar8 *file;
	int index = 0;
	double px = 0;
	FT_Library lib;
	FT_Face face;
	uint32_t rc = 0xFFFFFFFF;

	if (!font || !FcInit())
		return rc;
	pat = pattern(font);
	FcConfigSubstitute(0, pat, FcMatchPattern);
	FcDefaultSubstitute(pat);
	match = FcFontMatch(0, pat, &res);
	if (match && FcPatternGetString(match, FC_FILE, 0, &file) == FcResultMatch && !FT_Init_FreeType(&lib)) {
		FcPatternGetInteger(match, FC_INDEX, 0, &index);
		FcPatternGetDouble(pat, FC_PIXEL_SIZE, 0, &px);
		if (!FT_New_Face(lib, (const char *)file, index, &face)) {
			if (!FT_Set_Pixel_Sizes(face, 0, (FT_UInt)(px + 0.5)) && !FT_Load_Char(face, ch, FT_LOAD_DEFAULT)) {
				FT_Glyph_Metrics *m = &face->glyph->metrics;
				gm->blackBoxX = m->width / 64;
				gm->blackBoxY = m->height / 64;
				gm->originX = m->horiBearingX / 64;
				gm->originY = m->horiBearingY / 64;
				gm->cellIncX = face->glyph->advance.x / 64;
				gm->cellIncY = 0;
				rc = 0;
			}
			FT_Done_Face(face);
		}
		FT_Done_FreeType(lib);
	}
	if (match)
		FcPatternDestroy(match);
	FcPatternDestroy(pat);
	return rc;
}
