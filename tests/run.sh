#!/usr/bin/env bash
# Builds the program and its tests, then runs every test with xunit's console runner under Mono and Xvfb.
# The verdict is read from the runner's XML report: Mono 6.8 can abort at exit while finalizing libgdiplus fonts
# ("double free or corruption" in GdipDeleteFontFamily), after every test has finished and the report is written;
# a runner still alive 20 seconds after its report is complete is stopped. The same libraries can also abort the
# runner in the middle of the run (heap corruption while a worker thread's message box and the window paint at once);
# a run that ends without a complete report is started once more. Such an abort can also leave the runner hanging in
# Mono's crash reporter ("Telemetry Dumper"): a run still going after 10 minutes (a whole run takes about one) is
# stopped and counts as one without a complete report.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/WelneLix.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all
# Mono's file dialogs go to the desktop folder when their remembered folder is gone (a finished test's folder); where
# there is no desktop folder they stop on a message box of their own, which the tests can't answer.
mkdir -p "$HOME/Desktop"
report="$(mktemp -d)/results.xml"
run() {
    rm -f "$report"
    setsid xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Debug/net48/WelneLix.Tests.dll -parallel none -noshadow -xml "$report" "$@" &
    pid=$!
    deadline=$((SECONDS + 600))
    while kill -0 "$pid" 2>/dev/null; do
        if [ "$SECONDS" -ge "$deadline" ]; then
            kill -9 -- "-$pid" 2>/dev/null || true
            break
        fi
        if [ -s "$report" ] && grep -q '</assemblies>' "$report"; then
            for _ in $(seq 200); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
            kill -9 -- "-$pid" 2>/dev/null || true
            break
        fi
        sleep 1
    done
    wait "$pid" || true
}
run "$@"
grep -qs '</assemblies>' "$report" || run "$@"
python3 - "$report" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    assembly = ET.parse(sys.argv[1]).getroot().find('assembly')
except (OSError, ET.ParseError):
    sys.exit("no complete test report: the test run did not finish")
counts = {k: int(assembly.get(k, 0)) for k in ('total', 'passed', 'failed', 'skipped', 'errors')}
print("tests: " + ", ".join(f"{k} {v}" for k, v in counts.items()))
sys.exit(1 if counts['failed'] or counts['errors'] or not counts['total'] else 0)
PY
