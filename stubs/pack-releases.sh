#!/bin/sh
# Stand-in for the launcher's published releases (local testing only): packs the program with
# Velopack's vpk twice, an older and a newer version, into a release feed folder that the
# stand-in API serves under /releases/ when started with STUB_RELEASES_DIR set to it.
# Needs the .NET SDK, vpk (dotnet tool install -g vpk --version 1.2.161) and mksquashfs
# (squashfs-tools). Usage: stubs/pack-releases.sh [FOLDER] [OLD] [NEW]
# Leaves FOLDER/releases/ (the feed) and FOLDER/JalraFen-OLD.AppImage (the program to start).
set -eu
out=$(realpath -m "${1:-/tmp/launcher-releases}")
old=${2:-1.0.0}
new=${3:-1.0.1}
root=$(cd "$(dirname "$0")/.." && pwd)
case $(uname -m) in aarch64|arm64) rid=linux-arm64 ;; *) rid=linux-x64 ;; esac
export PATH="$PATH:$HOME/.dotnet/tools"

rm -rf "$out" && mkdir -p "$out"
for version in "$old" "$new"; do
  # The program tells its version from the assembly, so it is built with the packed one.
  dotnet publish "$root/001_LauncherApp" -c Release -r "$rid" --self-contained -p:Version="$version" \
    --artifacts-path "$out/artifacts" -o "$out/publish/$version"
  vpk -x --skip-updates pack -u JalraFen -v "$version" -p "$out/publish/$version" -e JalraFen \
    -r "$rid" -o "$out/releases"
  # Each pack writes the AppImage of its own version; the older one is the one to start.
  if [ "$version" = "$old" ]; then cp "$out/releases/JalraFen.AppImage" "$out/JalraFen-$old.AppImage"; fi
done
echo "Feed: $out/releases  Program: $out/JalraFen-$old.AppImage"
