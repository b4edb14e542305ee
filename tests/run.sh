#!/usr/bin/env bash
set -u
cd "$(dirname "$0")/.."
dotnet build src/Age-of-Oaths-Setup-1.0.14 -c Release -nologo -v q || exit 1
cd stubs && ln -sf WindowsPowerShell/v1.0/powershell.exe 'WindowsPowerShell\v1.0\powershell.exe'
exe=../src/Age-of-Oaths-Setup-1.0.14/bin/Release/net48/AgeOfOaths-Setup.exe
T=$(mktemp -d); trap 'rm -rf "$T"' EXIT
mkdir "$T/home" "$T/tmp"
passed=0 failed=0
check() { if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi; }
scripts() { ls "$1/AgeOfOaths-Launcher.ps1" "$1/Boot-AgeOfOaths.ps1" > /dev/null; }

mono $exe --verify-only "$T/v"; rc=$?
check "verify-only unpacks and verifies" '[ $rc = 0 ] && scripts "$T/v" && [ -f "$T/v/Install-AgeOfOaths.ps1" ] && grep -qx SETUP_EXE_PAYLOADS_PASS "$T/v/verified.txt"'
mono $exe --verify-only "$T/v"; rc=$?
check "verify-only refuses an existing folder" '[ $rc = 1 ] && grep -qx "Setup-Ziel existiert bereits." "$T/v/error.txt"'
mono $exe --preview "$T/p"; rc=$?
check "preview installs into its path" '[ $rc = 0 ] && scripts "$T/p"'
game="$T/home/.local/share/AgeOfOaths"
HOME="$T/home" TMPDIR="$T/tmp" XDG_DATA_HOME= mono $exe; rc=$?
check "install without option" '[ $rc = 0 ] && scripts "$game" && ! ls "$T/tmp" | grep -q AgeOfOaths-Setup-'
check "boot starts the installed game" 'pwsh -NoProfile -File "$game/Boot-AgeOfOaths.ps1" | grep -qxF "Age of Oaths wurde aus $game gestartet."'

echo "$passed passed, $failed failed"
[ $failed = 0 ]
