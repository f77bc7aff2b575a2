#!/bin/sh
# Stand-in for the desktop's handler of file URLs, to run MailExport here. Debian's Mono 6.8 opens
# "file://..." through Process.Start only by running a program found under that very name in the
# working folder or on PATH (its xdg-open fallback is never reached), so setup.sh links
# stubs/bin/file:<temp folder>/Temp.htm, the export report's URL, to this script, and the README
# puts stubs/bin on PATH. It prints the URL it stands for; no browser is started.
echo "open ${0#*/bin/}"
