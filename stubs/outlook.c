/*
 * Stand-in for the Outlook program, to run MailExport here: a native program named outlook.exe
 * that OutlookClient finds through the App Paths key and starts. It closes its standard streams
 * and stays running until it is stopped.
 */
#include <unistd.h>

int main(void)
{
    close(0);
    close(1);
    close(2);
    for (;;)
    {
        pause();
    }
}
