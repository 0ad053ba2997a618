/*
 * Stand-in for sigpro.dll, the signal-processing library that WaveLib calls
 * (WaveLib/src/SigPro.cs) and the wave graph uses for its spectrum. That library can't
 * be had here, so this file does the same work for the functions that are called:
 *   sp_randseed, sp_rand, sp_randn   random numbers (uniform [0,1) and normal N(0,1))
 *   sp_linspace                      evenly spaced points, both ends included
 *   sp_freqshape                     shapes a signal's spectrum by a table of dB attenuations
 *   sp_rcfft                         forward FFT of a real signal, in place
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>

static uint64_t state = 0x2545F4914F6CDD1DULL;

void sp_randseed(uint64_t s)
{
	state = s ? s : 0x2545F4914F6CDD1DULL;
}

static uint64_t next(void)
{
	state ^= state >> 12;
	state ^= state << 25;
	state ^= state >> 27;
	return state * 0x2545F4914F6CDD1DULL;
}

/* Uniform in [0,1), 24 random bits so that a float holds it exactly. */
static double uniform(void)
{
	return (next() >> 40) / 16777216.0;
}

void sp_rand(float *x, int n)
{
	int i;
	for (i = 0; i < n; i++)
		x[i] = (float)uniform();
}

/* Normal with mean 0 and variance 1 (Box-Muller). */
void sp_randn(float *x, int n)
{
	int i;
	for (i = 0; i < n; i += 2) {
		double r = sqrt(-2.0 * log(1.0 - uniform()));
		double a = 2.0 * M_PI * uniform();
		x[i] = (float)(r * cos(a));
		if (i + 1 < n)
			x[i + 1] = (float)(r * sin(a));
	}
}

int sp_linspace(float *x, int n, double a, double b)
{
	int i;
	if (x == NULL || n < 1)
		return -1;
	if (n == 1) {
		x[0] = (float)b;
		return 0;
	}
	for (i = 0; i < n; i++)
		x[i] = (float)(a + (b - a) * i / (n - 1));
	return 0;
}

/* In-place complex FFT of n points (n a power of two); sign -1 forward, +1 inverse. */
static void fft(double *re, double *im, int n, int sign)
{
	int i, j, k, len;
	for (i = 1, j = 0; i < n; i++) {
		int bit = n >> 1;
		for (; j & bit; bit >>= 1)
			j ^= bit;
		j |= bit;
		if (i < j) {
			double t = re[i]; re[i] = re[j]; re[j] = t;
			t = im[i]; im[i] = im[j]; im[j] = t;
		}
	}
	for (len = 2; len <= n; len <<= 1) {
		double ang = sign * 2.0 * M_PI / len;
		for (i = 0; i < n; i += len)
			for (k = 0; k < len / 2; k++) {
				double wr = cos(ang * k), wi = sin(ang * k);
				int a = i + k, b = i + k + len / 2;
				double tr = re[b] * wr - im[b] * wi;
				double ti = re[b] * wi + im[b] * wr;
				re[b] = re[a] - tr; im[b] = im[a] - ti;
				re[a] += tr; im[a] += ti;
			}
	}
}

static int pow2(int n)
{
	return n >= 2 && (n & (n - 1)) == 0;
}

/* Allocates re/im and fills them with the spectrum of the n real samples x; -1 if out of memory. */
static int spectrum(const float *x, int n, double **re, double **im)
{
	int k;
	*re = malloc(n * sizeof **re);
	*im = calloc(n, sizeof **im);
	if (*re == NULL || *im == NULL) {
		free(*re);
		free(*im);
		return -1;
	}
	for (k = 0; k < n; k++)
		(*re)[k] = x[k];
	fft(*re, *im, n, -1);
	return 0;
}

/* Attenuation in dB at frequency fk: linear between the table's points, held past its ends. */
static double atten(double fk, const float *ft, const float *at, int nt)
{
	int j;
	for (j = 0; j + 1 < nt; j++) {
		double f0 = ft[j], f1 = ft[j + 1];
		if (fk >= fmin(f0, f1) && fk <= fmax(f0, f1)) {
			if (f1 == f0)
				return at[j + 1];
			return at[j] + (at[j + 1] - at[j]) * (fk - f0) / (f1 - f0);
		}
	}
	return fk < ft[0] ? at[0] : at[nt - 1];
}

/*
 * y = x with its spectrum scaled: bin k (frequency f[k] Hz, k = 0..n/2) and its mirror are
 * multiplied by 10^(-A/20), A the attenuation the table ft (Hz) / at (dB) gives at f[k].
 * No attenuation gives y = x. x is left unchanged. Returns 0, or -1 on unusable arguments.
 */
int sp_freqshape(const float *f, const float *x, float *y, int n,
		 const float *ft, const float *at, int nt)
{
	double *re, *im;
	int k;
	if (f == NULL || x == NULL || y == NULL || ft == NULL || at == NULL || nt < 1 || !pow2(n)
	    || spectrum(x, n, &re, &im) != 0)
		return -1;
	for (k = 0; k <= n / 2; k++) {
		double g = pow(10.0, -atten(f[k], ft, at, nt) / 20.0);
		re[k] *= g;
		im[k] *= g;
		if (k > 0 && k < n / 2) {
			re[n - k] *= g;
			im[n - k] *= g;
		}
	}
	fft(re, im, n, 1);
	for (k = 0; k < n; k++)
		y[k] = (float)(re[k] / n);
	free(re);
	free(im);
	return 0;
}

/*
 * Forward FFT of n real samples, in place and unscaled: x[0] = bin 0, x[1] = bin n/2 (both
 * real), and x[2k], x[2k+1] = real and imaginary part of bin k for 0 < k < n/2.
 */
int sp_rcfft(float *x, int n)
{
	double *re, *im;
	int k;
	if (x == NULL || !pow2(n) || spectrum(x, n, &re, &im) != 0)
		return -1;
	x[0] = (float)re[0];
	x[1] = (float)re[n / 2];
	for (k = 1; k < n / 2; k++) {
		x[2 * k] = (float)re[k];
		x[2 * k + 1] = (float)im[k];
	}
	free(re);
	free(im);
	return 0;
}
