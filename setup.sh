#!/bin/sh
# Installs what the program needs here: Mono 6.12 from Debian 13 (trixie), pinned low so that
# nothing else moves to trixie unasked, and Xvfb. Quick when both are there already.
set -e
if mono --version 2>/dev/null | grep -q 'version 6\.12' && command -v xvfb-run >/dev/null; then
	exit 0
fi
list=/etc/apt/sources.list.d/trixie.sources
if [ ! -f "$list" ]; then
	# The machine's own Debian source, its main (not security) stanza, with the suite set to trixie.
	awk 'BEGIN { RS = ""; ORS = "\n\n" } /Suites:/ && !/-security/ { print; exit }' \
		/etc/apt/sources.list.d/debian.sources | sed 's/^Suites:.*/Suites: trixie/' > "$list"
	printf 'Package: *\nPin: release n=trixie\nPin-Priority: 100\n' > /etc/apt/preferences.d/trixie
fi
export DEBIAN_FRONTEND=noninteractive
apt-get update -q
apt-get install -y -q -t trixie mono-complete
apt-get install -y -q xvfb
