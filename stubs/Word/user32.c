/* Заглушка Windows: FindWindow из user32.dll. Окон Windows здесь нет, поэтому окно не находится никогда. */
int FindWindow(const char *_className, const char *_windowName)
{
    return 0;
}
