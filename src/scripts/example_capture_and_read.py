# Capture the light on every fibre, then read the measurements of all fibres

Altelix.Cls()

# Set the response timeout in ms (for long capture times)
Altelix.SetResponseTimeout(8000)

Altelix.Print('Capturing...')
Altelix.Run('CAPTURE')

Altelix.Print('Red, green, blue and intensity of each fibre:', 'GREEN')
Altelix.Print(Altelix.Run('GETRGBIALL'))

Altelix.Print('Chromaticity x y of each fibre:', 'GREEN')
Altelix.Print(Altelix.Run('GETXYALL'))
