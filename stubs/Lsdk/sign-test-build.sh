#!/bin/sh
# Signs the built diagnostics engine programs in a folder (LdeApi.Server.exe, LdeApi.Launcher.exe and the
# lsdk.dll stand-in, the NotifySystemInUseLegacy.exe stand-in) and the addin start (AddinStart.exe) with a local test signer issued to "Evritra", whose test root this script adds to the
# user's Mono trust store. The product's signature checks stay in force: unsigned builds are refused, as
# the code wants; this only gives the local build a signature this machine trusts.
# Usage: sh stubs/Lsdk/sign-test-build.sh <folder> [<key folder, default ~/.evritra-test-signer>]
set -e
dir="$1"
keys="${2:-$HOME/.evritra-test-signer}"
mkdir -p "$keys"
if [ ! -f "$keys/leaf.spc" ]; then
  # A root name of its own: Mono takes an issuer by its name, and tests/ConfigService.Tests trusts an "Evritra Test Root".
  makecert -r -n "CN=Evritra Local Signing Root" -sv "$keys/root.pvk" "$keys/root.cer" >/dev/null
  makecert -n "CN=Evritra Test Signer, O=Evritra" -iv "$keys/root.pvk" -ic "$keys/root.cer" -sv "$keys/leaf.pvk" -eku 1.3.6.1.5.5.7.3.3 "$keys/leaf.cer" >/dev/null
  cert2spc "$keys/leaf.cer" "$keys/leaf.spc" >/dev/null
  certmgr -add -c Trust "$keys/root.cer" >/dev/null
fi
for f in LdeApi.Server.exe LdeApi.Launcher.exe lsdk.dll NotifySystemInUseLegacy.exe AddinStart.exe; do
  if [ -f "$dir/$f" ]; then
    signcode -spc "$keys/leaf.spc" -v "$keys/leaf.pvk" "$dir/$f" >/dev/null
    rm -f "$dir/$f.bak"
  fi
done
