#!/usr/bin/env bash
# Sets up the Outlook stand-in: builds stubs/bin/outlook.exe and registers its folder as Outlook's
# App Paths key (value Path) in Mono's registry, /etc/mono/registry or $MONO_REGISTRY_PATH.
set -e
cd "$(dirname "$0")"
mkdir -p bin
cc -o bin/outlook.exe outlook.c
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/microsoft/windows/currentversion/app paths/outlook.exe"
mkdir -p "$key"
printf '<values>\n<value name="Path" type="string">%s/</value>\n</values>\n' "$PWD/bin" > "$key/values.xml"
tmp="${TMPDIR:-/tmp}"
mkdir -p "bin/file:${tmp%/}"
ln -sf "$PWD/open.sh" "bin/file:${tmp%/}/Temp.htm"
