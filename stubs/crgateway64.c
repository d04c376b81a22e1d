/* Stand-in for crgateway64.dll, the licence gateway. No licence server can be had here, so who()
   always refuses (answers 0: no licence); where() gives the licence folder, the program's working
   directory, one character at a time. */
#include <string.h>
#include <unistd.h>

int init(int lang) { return 0; }

int uninit(void) { return 0; }

int who(int pos) { return 0; }

int where(int pos)
{
	char dir[1024];
	if (!getcwd(dir, sizeof dir) || pos < 0 || pos >= (int)strlen(dir))
		return 0;
	return (unsigned char)dir[pos];
}
