# Capture the light on every fibre and log the hue, saturation and intensity of each fibre to a file

LogFile = '[MYDOCUMENTS]/altelix_HSI_log.txt'

Altelix.Cls()
Altelix.Run('CAPTURE')
Fibres = int(Altelix.Run('GETNFIB'))

# Log only what the script writes with Log()
Altelix.LogOn(LogFile, False, False)
Altelix.Log('Fibre, H S I')
for Fibre in range(1, Fibres + 1):
    HSI = Altelix.Run('GETHSI' + str(Fibre))
    Altelix.Print('Fibre ' + str(Fibre) + ': ' + HSI)
    Altelix.Log(str(Fibre) + ', ' + HSI)
Altelix.LogOff()

Altelix.Print('HSI of ' + str(Fibres) + ' fibres logged to ' + LogFile, 'GREEN')
