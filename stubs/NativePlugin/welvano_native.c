/* Stand-in for WELVANO's native plugin, a device-side library that is not here. It exports the
 * functions that NativeProxy imports; each prints its name and arguments on one line. */
#include <stdio.h>

static void done(void) { fflush(stdout); }

void _S(int a, int b, int c, int d, int e, const char *f) { printf("_S %d %d %d %d %d %s\n", a, b, c, d, e, f); done(); }
void _N(void) { printf("_N\n"); done(); }
void _B(void) { printf("_B\n"); done(); }
void _E(void) { printf("_E\n"); done(); }
void _D(const char *a) { printf("_D %s\n", a); done(); }
void _I(const char *a) { printf("_I %s\n", a); done(); }
void _ST(long long a) { printf("_ST %lld\n", a); done(); }
/* bool comes back to .NET as a four-byte BOOL. */
int _SF(const char *a) { printf("_SF %s\n", a); done(); return 1; }
int _LT(int a) { printf("_LT %d\n", a); done(); return 1; }
