#!/usr/bin/env bash
# Builds the script, then starts the stand-in game with it from its folder; type key names, one a line.
set -e
cd "$(dirname "$0")"
dotnet build src -nologo -v q < /dev/null
cd src/bin/Debug/net48
ALSA_CONFIG_PATH="$OLDPWD/stubs/asound.conf" exec mono ScriptHookVDotNet2.exe
