# Capture the light on every fibre and plot the colour of each fibre on the CIE diagrams

Altelix.Cls()
Altelix.Run('CAPTURE')
Fibres = int(Altelix.Run('GETNFIB'))

for Fibre in range(1, Fibres + 1):
    x, y = Altelix.Run('GETXY' + str(Fibre)).split()
    Altelix.CIE1931_Plot(float(x), float(y))
    u, v = Altelix.Run('GETUV' + str(Fibre)).split()
    Altelix.CIE1976_Plot(float(u), float(v))
    Altelix.Print('Fibre ' + str(Fibre) + ': x y ' + x + ' ' + y + ', u\' v\' ' + u + ' ' + v)

# The diagrams close when the script ends
Altelix.Message('Press OK to close the CIE diagrams')
