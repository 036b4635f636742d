/*
 * Stands in for the remote module (the serial box on COM5:) and the probe attached to it.
 * It creates a pseudo-terminal pair, links the slave to a path (default /tmp/remote-module)
 * and answers the protocol written down at the top of GK_Lib/Connections/RemoteModuleConnection.cs
 * from its state: the probe given at start, readings that drift with time, battery, temperature,
 * calibration mode and the stored gage factors. It runs until killed.
 *
 * usage: remote-module [-p path] [-t probe type 0-4] [-s serial] [-m model] [-f firmware]
 */
#define _XOPEN_SOURCE 600
#define _DEFAULT_SOURCE
#include <fcntl.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

static int type = 1;                       /* ProbeType: 0 NONE (analog), 1 inclinometer, 2 spiral, 3 tilt, 4 two-axis */
static const char *serial = "10234", *model = "6100D-M", *firmware = "PROBE FW VER 2.10";
static double gage[2] = { 1.0, 1.0 };      /* gage factors of axis A and B, set by the "A"/"B" commands */
static int calibrating;
static struct timespec t0;

static double seconds(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (t.tv_sec - t0.tv_sec) + (t.tv_nsec - t0.tv_nsec) / 1e9;
}

/* Writes the reply to one command (without its "\r") into out. */
static void answer(const char *cmd, char *out, size_t n)
{
    double t = seconds(), f;
    char *end;

    if (!strcmp(cmd, "I"))
        snprintf(out, n, "%s,%d,%s,%s", firmware, type, serial, model);
    else if (!strcmp(cmd, "2"))
        snprintf(out, n, "%.2f", fmax(6.0, 7.4 - t / 36000));
    else if (!strcmp(cmd, "V"))
        snprintf(out, n, "RM VER 1.04");
    else if (!strcmp(cmd, "T"))
        snprintf(out, n, "%.4f", 20.0 + 1.5 * sin(t / 300));
    else if (!strcmp(cmd, "C"))
    {
        calibrating = 1;
        snprintf(out, n, "CAL");
    }
    else if (!strcmp(cmd, "R"))
    {
        char heading[16] = "NaN";
        if (type == 2) snprintf(heading, sizeof heading, "%.1f", fmod(123.4 + 10 * sin(t / 90), 360));
        snprintf(out, n, "%.0f,%.0f,%s", gage[0] * (1234 + 40 * sin(t / 60)), gage[1] * (-456 + 25 * cos(t / 45)), heading);
    }
    else if ((cmd[0] == 'A' || cmd[0] == 'B') && type != 0 && cmd[1] && (f = strtod(cmd + 1, &end), !*end))
    {
        gage[cmd[0] - 'A'] = f;
        snprintf(out, n, "%c=%g", cmd[0], f);
    }
    else
        snprintf(out, n, "ERR");
}

int main(int argc, char **argv)
{
    const char *path = "/tmp/remote-module";
    char cmd[128], reply[160];
    size_t len = 0;
    struct termios tio;
    int opt, master, slave;
    char c;

    while ((opt = getopt(argc, argv, "p:t:s:m:f:")) != -1)
    {
        if (opt == 'p') path = optarg;
        else if (opt == 't') type = atoi(optarg);
        else if (opt == 's') serial = optarg;
        else if (opt == 'm') model = optarg;
        else if (opt == 'f') firmware = optarg;
        else return 2;
    }
    master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) || unlockpt(master)) { perror("pty"); return 1; }
    /* Our own slave descriptor stays open, so the master survives the programs closing the port. */
    slave = open(ptsname(master), O_RDWR | O_NOCTTY);
    tcgetattr(slave, &tio);
    cfmakeraw(&tio);
    tcsetattr(slave, TCSANOW, &tio);
    unlink(path);
    if (symlink(ptsname(master), path)) { perror(path); return 1; }
    clock_gettime(CLOCK_MONOTONIC, &t0);

    while (read(master, &c, 1) == 1)
    {
        if (calibrating)
        {
            /* Any byte ends the compass calibration. */
            calibrating = 0;
            len = 0;
            write(master, "CAL DONE\r\n", 10);
        }
        else if (c == '\r')
        {
            cmd[len] = 0;
            len = 0;
            answer(cmd, reply, sizeof reply - 2);
            strcat(reply, "\r\n");
            write(master, reply, strlen(reply));
        }
        else if (c != '\n' && len < sizeof cmd - 1)
            cmd[len++] = c;
    }
    return 0;
}
