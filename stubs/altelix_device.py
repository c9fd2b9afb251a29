#!/usr/bin/env python3
"""STAND-IN: one Altelix LED / colour measurement device on a serial port.

The real device is hardware that can't be had here. This program emulates one on a
Linux pseudo-terminal linked as /dev/ttyUSBn (Mono lists /dev/ttyS*, ttyUSB*, ttyACM*;
creating the link needs root), answering the way ../shared/device-protocol.md says the
terminal expects. Mono needs stubs/libptyshim.so (LD_PRELOAD) to open a pseudo-terminal.

No echo. Each command line ends with "\\r\\n"; each reply with "\\r\\n", plus "\\x04" while
EOT is enabled. Values come from the device's own state: SET/PUT store what GET returns,
GET...ALL gives one line per fibre, CAPTURE measures each fibre's colour. Unknown
commands answer "SYNTAX ERROR".

    python3 stubs/altelix_device.py --link /dev/ttyUSB0 --hw "Altelix 05-F" --serial 1234
"""
import argparse
import colorsys
import os
import re
import select
import signal
import sys
import tty

BAUDRATES = ("9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600")


class Device:
    def __init__(self, hw, serial, fibres, version, eot):
        self.hw, self.serial, self.fibres, self.version, self.eot = hw, serial, fibres, version, eot
        self.baud = "57600"
        self.settings = {}          # NAME -> value, or (NAME, fibre) -> value
        self.captured = False
        self.bus_owner = ""

    # Colour measured on a fibre: a hue of its own, full saturation
    def colour(self, fibre):
        if not self.captured:
            return (0, 0, 0, 0)
        r, g, b = colorsys.hsv_to_rgb(((fibre - 1) * 0.61803) % 1.0, 1.0, 1.0)
        factor = float(self.settings.get(("FACTOR", fibre), self.settings.get("FACTOR", "1")))
        intensity = int(round(1000 * factor))
        return (int(r * 255), int(g * 255), int(b * 255), intensity)

    def xy(self, fibre):
        r, g, b, _ = self.colour(fibre)
        lin = [((c / 255.0 + 0.055) / 1.055) ** 2.4 if c / 255.0 > 0.04045 else c / 255.0 / 12.92 for c in (r, g, b)]
        X = 0.4124 * lin[0] + 0.3576 * lin[1] + 0.1805 * lin[2]
        Y = 0.2126 * lin[0] + 0.7152 * lin[1] + 0.0722 * lin[2]
        Z = 0.0193 * lin[0] + 0.1192 * lin[1] + 0.9505 * lin[2]
        s = X + Y + Z
        return (X / s, Y / s) if s else (0.3127, 0.3290)

    def measure(self, name, fibre):
        r, g, b, i = self.colour(fibre)
        if name == "RGBI":
            return "%d %d %d %d" % (r, g, b, i)
        if name == "INTENSITY":
            return "%d" % i
        if name == "XY":
            return "%.4f %.4f" % self.xy(fibre)
        if name == "XYI":
            return "%.4f %.4f %d" % (self.xy(fibre) + (i,))
        if name == "UV":
            x, y = self.xy(fibre)
            d = -2 * x + 12 * y + 3
            return "%.4f %.4f" % (4 * x / d, 9 * y / d)
        if name == "HSI":
            h, s, _ = colorsys.rgb_to_hsv(r / 255.0, g / 255.0, b / 255.0)
            return "%.2f %d %d" % (h * 360, s * 100, i)
        return None

    def reply(self, line):
        cmd = line.strip().upper()
        if cmd == "":
            return ["SYNTAX ERROR"]
        if cmd == "GETHW":
            return [self.hw]
        if cmd == "GETSERIAL":
            return [self.serial]
        if cmd == "GETNFIB":
            return [str(self.fibres)]
        if cmd == "GETVERSION":
            return [self.version]
        if cmd == "GETBAUD":
            return [self.baud]
        if cmd in ("ENABLEEOT", "DISABLEEOT"):
            self.eot = cmd == "ENABLEEOT"
            return ["OK"]
        if cmd == "BUSFREE":
            self.bus_owner = ""
            return ["OK"]
        if cmd.startswith("BUSGET") and cmd[6:].isdigit():
            self.bus_owner = cmd[6:]
            return ["OK"]
        if cmd.startswith("SETBAUD") and cmd[7:] in BAUDRATES:
            self.baud = cmd[7:]
            return ["OK"]
        if cmd == "CAPTURE":
            self.captured = True
            return ["OK"]

        m = re.match(r"^(GET|SET|PUT)([A-Z0-9_]*?[A-Z_])(\d*)(?:\s+(.+))?$", line.strip(), re.I)
        if not m:
            return ["SYNTAX ERROR"]
        verb, name, number, value = m.group(1).upper(), m.group(2).upper(), m.group(3), m.group(4)

        if verb in ("SET", "PUT"):
            if value is not None and number:
                self.settings[(name, int(number))] = value.strip()
            elif value is not None or number:
                self.settings[name] = (value if value is not None else number).strip()
            else:
                return ["SYNTAX ERROR"]
            return ["OK"]

        # GET
        if name.endswith("ALL") and not number:
            base = name[:-3]
            lines = [self.get(base, f) for f in range(1, self.fibres + 1)]
            return lines if all(l is not None for l in lines) else ["SYNTAX ERROR"]
        result = self.get(name, int(number) if number else 0)
        return [result] if result is not None else ["SYNTAX ERROR"]

    def get(self, name, fibre):
        if fibre > self.fibres:
            return None
        if (name, fibre) in self.settings:
            return self.settings[(name, fibre)]
        if name in self.settings:
            return self.settings[name]
        return self.measure(name, fibre if fibre else 1)


def main():
    p = argparse.ArgumentParser(description="Stand-in Altelix device on a pseudo-terminal")
    p.add_argument("--link", default="/dev/ttyUSB0", help="path of the port to create")
    p.add_argument("--hw", default="Altelix 05-F", help="hardware string answered to GETHW")
    p.add_argument("--serial", default="1234", help="serial number answered to GETSERIAL")
    p.add_argument("--fibres", type=int, default=20, help="number of fibres answered to GETNFIB")
    p.add_argument("--version", default="3.4.1", help="firmware version answered to GETVERSION")
    p.add_argument("--eot", action="store_true", help="end each reply with \\x04")
    args = p.parse_args()

    device = Device(args.hw, args.serial, args.fibres, args.version, args.eot)
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(args.link):
        os.unlink(args.link)
    os.symlink(os.ttyname(slave), args.link)

    def stop(*_):
        if os.path.islink(args.link):
            os.unlink(args.link)
        sys.exit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)

    print("Stand-in %s (SN %s) on %s" % (args.hw, args.serial, args.link), flush=True)
    pending = b""
    while True:
        select.select([master], [], [])
        pending += os.read(master, 4096)
        while b"\n" in pending:
            line, pending = pending.split(b"\n", 1)
            answer = device.reply(line.decode("latin-1").rstrip("\r"))
            end = "\r\n\x04" if device.eot else "\r\n"
            os.write(master, ("\r\n".join(answer) + end).encode("latin-1"))


if __name__ == "__main__":
    main()
