/*
 * Stand-in for arsc.dll, the sound-card driver that WaveLib plays and records through
 * (WaveLib/src/ARSC.cs). The card can't be had here, so this is one loopback device:
 * what is written to the output segments comes back in the input segments.
 * Only the functions WaveLib calls are here; WaveLib.dll.config maps each decorated
 * name (_ar_io_start@4 ...) to these plain ones.
 *
 * The caller hands over nseg segments laid end to end; each holds size[k] frames of
 * interleaved samples. ar_io_start fills every segment through the output callback.
 * Each ar_io_wait_seg then lets one segment "play": it first refills the segment returned
 * by the previous call, waits until that segment's time is up (segments are paced by their
 * duration), copies it to the input area, calls the input callback and returns its number.
 * Numbers count up from 0 and are never negative.
 */
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef void (*xfer_fn)(int seg);

static struct {
	int open, started;
	double rate;
	int in_chan, out_chan, bytes;
	xfer_fn xfer_in, xfer_out;
	char *in, *out;
	int *size;
	long *offset;
	int nseg, nswp;
	long cur, pending;
	double due;
} d;

static double now(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return ts.tv_sec + ts.tv_nsec / 1e9;
}

static void halt(void)
{
	d.started = 0;
	d.pending = -1;
	d.in = d.out = NULL;
}

int ar_find_dev(int flags)
{
	return 0;
}

int ar_dev_name(int dev, char *name, int len)
{
	if (name == NULL || len < 1)
		return -1;
	strncpy(name, "Loopback", len - 1);
	name[len - 1] = '\0';
	return 0;
}

int ar_io_open(int dev, double rate, int in_chan, int out_chan)
{
	halt();
	d.open = 1;
	d.rate = rate;
	d.in_chan = in_chan;
	d.out_chan = out_chan;
	d.bytes = 4;
	d.xfer_in = d.xfer_out = NULL;
	return 0;
}

int ar_set_fmt(int dev, const int *fmt)
{
	if (fmt == NULL || fmt[0] < 1)
		return -1;
	d.bytes = fmt[0];
	return 0;
}

int ar_set_xfer_stdcall(int dev, xfer_fn in, xfer_fn out)
{
	d.xfer_in = in;
	d.xfer_out = out;
	return 0;
}

int ar_io_prepare_vb(int dev, void *in, void *out, const int *size, int nseg, int nswp)
{
	int k;
	if (!d.open || nseg < 1 || size == NULL || (out == NULL && d.out_chan > 0)
	    || (in == NULL && d.in_chan > 0))
		return -1;
	for (k = 0; k < nseg; k++)
		if (size[k] <= 0)
			return -1;
	halt();
	free(d.size);
	free(d.offset);
	d.size = malloc(nseg * sizeof *d.size);
	d.offset = malloc(nseg * sizeof *d.offset);
	for (k = 0; k < nseg; k++) {
		d.size[k] = size[k];
		d.offset[k] = k ? d.offset[k - 1] + d.size[k - 1] : 0;
	}
	d.in = in;
	d.out = out;
	d.nseg = nseg;
	d.nswp = nswp;
	return 0;
}

int ar_io_start(int dev)
{
	int k;
	if (!d.open || d.size == NULL || (d.out == NULL && d.in == NULL))
		return -1;
	d.started = 1;
	d.cur = 0;
	d.pending = -1;
	for (k = 0; k < d.nseg && d.started; k++)
		if (d.xfer_out)
			d.xfer_out(k);
	d.due = now();
	return 0;
}

/* Plays the next segment: the input gets, channel by channel, what the output held. */
static void loop_back(int slot)
{
	int bytes = d.bytes, f, c;
	char *out = d.out ? d.out + d.offset[slot] * d.out_chan * bytes : NULL;
	char *in = d.in ? d.in + d.offset[slot] * d.in_chan * bytes : NULL;
	if (in == NULL)
		return;
	for (f = 0; f < d.size[slot]; f++)
		for (c = 0; c < d.in_chan; c++) {
			char *to = in + ((long)f * d.in_chan + c) * bytes;
			if (out != NULL && c < d.out_chan)
				memcpy(to, out + ((long)f * d.out_chan + c) * bytes, bytes);
			else
				memset(to, 0, bytes);
		}
}

int ar_io_wait_seg(int dev)
{
	int slot;
	double wait;
	if (!d.started || (d.nswp > 0 && d.cur >= (long)d.nswp * d.nseg))
		return -1;
	if (d.pending >= 0) {
		long seg = d.pending;
		d.pending = -1;
		if (d.xfer_out)
			d.xfer_out((int)seg);
		if (!d.started)
			return -1;
	}
	slot = (int)(d.cur % d.nseg);
	d.due += d.size[slot] / d.rate;
	wait = d.due - now();
	if (wait > 0) {
		struct timespec ts;
		ts.tv_sec = (time_t)wait;
		ts.tv_nsec = (long)((wait - ts.tv_sec) * 1e9);
		nanosleep(&ts, NULL);
	}
	loop_back(slot);
	if (d.xfer_in)
		d.xfer_in((int)d.cur);
	if (!d.started)
		return -1;
	d.pending = d.cur;
	return (int)d.cur++;
}

int ar_io_stop(int dev)
{
	halt();
	return 0;
}

int ar_io_close(int dev)
{
	halt();
	d.open = 0;
	return 0;
}
