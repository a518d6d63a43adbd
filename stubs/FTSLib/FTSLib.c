/*
 * Replacement of the native FTS library (FTSLib), which is not part of this source tree: the
 * Fourier transform functions that are called directly through P/Invoke. Complex values are
 * pairs of floats (re, im). Lengths that are a power of two use a radix-2 FFT, others the direct
 * transform. The inverse transform is unscaled (its callers scale by the length themselves).
 * Return codes: 0 success, 0x100 parameter error, 0x102 invalid length (zero).
 */
#include <math.h>
#include <stdlib.h>

typedef struct { float re; float im; } complex_f;

static void transform(const double *inRe, const double *inIm, complex_f *out, unsigned n, int inverse)
{
    double sign = inverse ? 1.0 : -1.0;
    double *re = malloc(n * sizeof(double)), *im = malloc(n * sizeof(double));
    unsigned i, j, k, len;
    for (i = 0; i < n; i++) { re[i] = inRe[i]; im[i] = inIm[i]; }
    if (n & (n - 1)) {
        for (k = 0; k < n; k++) {
            double sr = 0.0, si = 0.0;
            for (j = 0; j < n; j++) {
                double a = sign * 2.0 * M_PI * (double)(((unsigned long long)k * j) % n) / n;
                sr += inRe[j] * cos(a) - inIm[j] * sin(a);
                si += inRe[j] * sin(a) + inIm[j] * cos(a);
            }
            re[k] = sr; im[k] = si;
        }
    } else {
        for (i = 1, j = 0; i < n; i++) {
            unsigned bit = n >> 1;
            for (; j & bit; bit >>= 1) j ^= bit;
            j ^= bit;
            if (i < j) { double t = re[i]; re[i] = re[j]; re[j] = t; t = im[i]; im[i] = im[j]; im[j] = t; }
        }
        for (len = 2; len <= n; len <<= 1) {
            double angle = sign * 2.0 * M_PI / len;
            for (i = 0; i < n; i += len) {
                for (k = 0; k < len / 2; k++) {
                    double cr = cos(angle * k), ci = sin(angle * k);
                    unsigned a = i + k, b = i + k + len / 2;
                    double tr = re[b] * cr - im[b] * ci, ti = re[b] * ci + im[b] * cr;
                    re[b] = re[a] - tr; im[b] = im[a] - ti;
                    re[a] += tr; im[a] += ti;
                }
            }
        }
    }
    for (i = 0; i < n; i++) {
        out[i].re = (float)re[i];
        out[i].im = (float)im[i];
    }
    free(re);
    free(im);
}

static int complexTransform(const complex_f *input, complex_f *dft, unsigned n, int inverse)
{
    double *re, *im;
    unsigned i;
    if (!input || !dft) return 0x100;
    if (n == 0) return 0x102;
    re = malloc(n * sizeof(double));
    im = malloc(n * sizeof(double));
    for (i = 0; i < n; i++) { re[i] = input[i].re; im[i] = input[i].im; }
    transform(re, im, dft, n, inverse);
    free(re);
    free(im);
    return 0;
}

int FTS_FFT(const complex_f *inputData, complex_f *dft, unsigned fftLen) { return complexTransform(inputData, dft, fftLen, 0); }

int FTS_IFFT(const complex_f *inputData, complex_f *dft, unsigned fftLen) { return complexTransform(inputData, dft, fftLen, 1); }

/* Transform of fftLen real values into fftLen complex values. */
int FTS_FFT_Real(const float *inputData, complex_f *dft, unsigned fftLen)
{
    double *re, *im;
    unsigned i;
    if (!inputData || !dft) return 0x100;
    if (fftLen == 0) return 0x102;
    re = malloc(fftLen * sizeof(double));
    im = calloc(fftLen, sizeof(double));
    for (i = 0; i < fftLen; i++) re[i] = inputData[i];
    transform(re, im, dft, fftLen, 0);
    free(re);
    free(im);
    return 0;
}

int FTS_Complex_Abs(const complex_f *compData, float *abs, unsigned length)
{
    unsigned i;
    if (!compData || !abs) return 0x100;
    for (i = 0; i < length; i++) abs[i] = (float)sqrt((double)compData[i].re * compData[i].re + (double)compData[i].im * compData[i].im);
    return 0;
}

int FTS_Complex_Phase(const complex_f *compData, float *phase, unsigned length)
{
    unsigned i;
    if (!compData || !phase) return 0x100;
    for (i = 0; i < length; i++) phase[i] = (float)atan2(compData[i].im, compData[i].re);
    return 0;
}
