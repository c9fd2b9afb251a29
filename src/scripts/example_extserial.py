# Talk to another serial device beside the Altelix device

# Port of the other device, e.g. 'COM3' on Windows or '/dev/ttyUSB1' on Linux
PortName = 'COM3'

# Port name, baud rate, parity (0 none), data bits, handshake (0 none), stop bits (1)
if Altelix.SerialOpen(PortName, 57600, 0, 8, 0, 1):
    Altelix.SerialSend(PortName, 'GETSERIAL')
    # Wait up to 2 s for a response holding a line end ('*' accepts any response holding the text)
    Altelix.Print('Response: ' + Altelix.SerialWaitForResponse(PortName, '*[CRLF]', 2000))
    Altelix.SerialClose(PortName)
else:
    Altelix.Print('Unable to open ' + PortName + ': ' + Altelix.Error_Description, 'RED')
