#!/usr/bin/env python3
"""Content server stand-in: builds the served tree from source/ into OUT.

A folder whose name ends in .zip becomes that zip (entries relative to the folder). In the
version file and the JSON files, {{size:<path>}} becomes the size of the built zip at that path
and {{root}} the server root URL.
"""
import os, re, shutil, sys, zipfile

src = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'source')
out, root = sys.argv[1], sys.argv[2]
shutil.rmtree(out, ignore_errors=True)
texts = []
for folder, dirs, files in os.walk(src):
    rel = os.path.relpath(folder, src)
    for d in [d for d in dirs if d.endswith('.zip')]:
        dirs.remove(d)
        target = os.path.join(out, rel, d)
        os.makedirs(os.path.dirname(target), exist_ok=True)
        with zipfile.ZipFile(target, 'w', zipfile.ZIP_DEFLATED) as z:
            base = os.path.join(folder, d)
            for f2, _, names in os.walk(base):
                for name in sorted(names):
                    path = os.path.join(f2, name)
                    z.write(path, os.path.relpath(path, base))
    for name in files:
        target = os.path.join(out, rel, name)
        os.makedirs(os.path.dirname(target), exist_ok=True)
        shutil.copy(os.path.join(folder, name), target)
        if name == 'version' or name.endswith('.json'):
            texts.append(target)
for path in texts:
    text = open(path).read().replace('{{root}}', root)
    text = re.sub(r'\{\{size:([^}]+)\}\}', lambda m: str(os.path.getsize(os.path.join(out, m.group(1)))), text)
    open(path, 'w').write(text)
