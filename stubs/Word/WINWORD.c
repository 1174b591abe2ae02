/* Заглушка Word: процесс WINWORD, который запускает ApplicationClass.
   Сообщает, что поднялся, и живёт, пока открыт его стандартный ввод. */
#include <stdio.h>

int main(void)
{
    puts("WINWORD");
    fflush(stdout);
    while (getchar() != EOF)
    {
    }
    return 0;
}
