#!/bin/sh
# Builds the program, the stand-ins and the tests, then runs the tests under Mono and Xvfb twice:
# as this user, and as an unprivileged user on a reported 2.6 kernel, where SchedulerParser
# takes its .reg file route through the launcher and regedit stand-ins. Each run has its own
# Mono registry folder. Prints "N passed, N failed" last and fails when a test fails.
cd "$(dirname "$0")"
dotnet build tests -nologo -v q || exit 1
tmp=$(mktemp -d)
cp -r bin "$tmp/bin"
cp -r "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48" "$tmp/runner"
user=""
if [ "$(id -u)" = 0 ]; then
	user="setpriv --reuid=65534 --regid=65534 --clear-groups"
	chown -R 65534:65534 "$tmp"
fi
export MONO_IOMAP=all
xvfb-run -a -s "-ac" env MONO_REGISTRY_PATH="$tmp/registry" \
	mono "$tmp/runner/xunit.console.exe" bin/Tvsu.Tests.dll -noshadow -noappdomain | tee "$tmp/direct.log"
xvfb-run -a -s "-ac" $user env HOME="$tmp" MONO_REGISTRY_PATH="$tmp/bin/registry" \
	setarch x86_64 --uname-2.6 mono "$tmp/runner/xunit.console.exe" "$tmp/bin/Tvsu.Tests.dll" -noshadow -noappdomain | tee "$tmp/file.log"
awk '/Total:/ { runs++; for(i = 1; i < NF; i++) {
		if($i == "Total:") total += $(i+1); if($i == "Skipped:") total -= $(i+1)
		if($i == "Failed:" || $i == "Errors:") failed += $(i+1); if($i == "Failed:") total -= $(i+1) } }
	END { if(runs < 2) failed++; print total " passed, " failed " failed"; exit(failed > 0) }' "$tmp/direct.log" "$tmp/file.log"
status=$?
rm -rf "$tmp"
exit $status
