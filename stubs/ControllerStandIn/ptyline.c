/* Stand-in for the modem-line call of Mono's serial port (MonoPosixHelper's set_signal, which
 * sets DTR and RTS when a port opens) on a pseudo-terminal: a pseudo-terminal has no modem lines
 * and Linux refuses their ioctl, so the port could not open. Here there is no line to set, and
 * setting none succeeds. StandIn.MapSerialPortSignalsForPseudoTerminals maps MonoPosixHelper here:
 * this library is linked with it, so its other calls resolve to it. */
int set_signal(int fd, int signal, int value)
{
    return 1;
}
