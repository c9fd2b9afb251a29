# Introduction to Altelix Python scripting
# Comments start with hash character
# Check help or file 'python_scripting.pdf' for commands reference

# Clear output window
Altelix.Cls()

# Prints out comment
Altelix.Print('Hello from the Altelix Python example!', 'GREEN')

# Send command to Altelix device and print out its response
Altelix.Print('Serial number: ' + Altelix.Run('GETSERIAL'))
