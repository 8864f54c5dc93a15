#include <stdio.h>

int main() {
    int i;
    for (i = 1; i <= 10; i++)
        printf("7 x %2d = %3d\n", i, 7 * i);
    return 0;
}
