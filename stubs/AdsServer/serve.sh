#!/bin/sh
# Serves this folder (ad settings XML and promo images) on 127.0.0.1, as the remote ads server would.
# Usage: serve.sh [PORT]   (default 8765)
PORT="${1:-8765}"
DIR="$(cd "$(dirname "$0")" && pwd)"
exec python3 -m http.server "$PORT" --bind 127.0.0.1 --directory "$DIR"
