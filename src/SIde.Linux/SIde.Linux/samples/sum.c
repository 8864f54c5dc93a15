#include <stdio.h>

int main() {
    int a, b;
    printf("Two numbers : ");
    if (scanf("%d %d", &a, &b) == 2)
        printf("Sum = %d\n", a + b);
    return 0;
}
