/* Welcome to Sun C++, a small editor for C.
   Write your program here, Save it, then Build > Compile and Run.
   Smart Mode wraps what you write in a main function. */
#include <stdio.h>

int main() {
    printf("Hello from Sun C++ !\n");
    return 0;
}
