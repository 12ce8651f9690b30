#!/usr/bin/env bash
# Installs CUPS with the cups-pdf driver, starts cupsd and adds the two queues the add-in prints
# to (clawPDF-h for landscape sheets, clawPDF-v for the others). Run as root.
set -euo pipefail

if ! command -v cupsd >/dev/null || [ ! -e /usr/lib/cups/backend/cups-pdf ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y cups printer-driver-cups-pdf
fi

running() { lpstat -r 2>/dev/null | grep -q "is running"; }
if ! running; then
    mkdir -p /run/cups
    cupsd
    for _ in $(seq 1 50); do running && break; sleep 0.2; done
fi

for queue in clawPDF-h clawPDF-v; do
    lpadmin -p "$queue" -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
done
lpstat -p
