#!/usr/bin/env bash
# Stand-in for the phone, whose home screen owns the weather database and the registry value
# Weather.CityList. The phone is the folder phone/ of this checkout: the program runs there, so
# its device paths (\Windows\2330fc3c_manila, \Storage Card\HTCWMAC.XML, ...) are files of those
# literal names in it, and HOME points there, so Mono keeps the registry in phone/.mono/registry.
# Each part is made only where it is absent, so edits last from one start to the next.
# Use: bash stubs/phone.sh [-cooked | -firststart]
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
exe="$root/src/bin/Debug/net48/HTCWeatherMaster.exe"
[ -f "$exe" ] || dotnet build "$root/src" -nologo -v q
mkdir -p "$root/phone"
cd "$root/phone"
export XAUTHORITY="${XAUTHORITY:-$HOME/.Xauthority}" HOME="$root/phone"
[ -f '\Windows\2330fc3c_manila' ] || sqlite3 '\Windows\2330fc3c_manila' < "$root/stubs/phone.sql"
csharp -e 'var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\HTC\Manila");
  if (k.GetValue("Weather.CityList") == null) k.SetValue("Weather.CityList", ""); k.Close();'
exec mono "$exe" "$@"
