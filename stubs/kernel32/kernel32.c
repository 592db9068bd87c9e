/* Stand-in for the Windows Kernel32 functions QueryPerformanceCounter and QueryPerformanceFrequency,
   which the Tag Extractor's HiPerfTimer calls to time an extraction: a counter of nanoseconds on the
   monotonic clock. Both return non-zero on success. */
#include <time.h>

int QueryPerformanceCounter(long long *count)
{
	struct timespec now;
	if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
		return 0;
	*count = (long long)now.tv_sec * 1000000000LL + now.tv_nsec;
	return 1;
}

int QueryPerformanceFrequency(long long *freq)
{
	*freq = 1000000000LL;
	return 1;
}
