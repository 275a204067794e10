#!/usr/bin/env python3
"""Compiles Solrebex.Droid's Android resources with Debian's aapt, as Xamarin.Android does (file names
lower-cased), and checks that Resources/Resource.designer.cs holds the ids aapt assigns."""
import os, re, shutil, subprocess, sys, tempfile

root = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'Solrebex.Droid')
res = os.path.join(root, 'Resources')
with tempfile.TemporaryDirectory() as tmp:
    src, gen = os.path.join(tmp, 'res'), os.path.join(tmp, 'gen')
    for folder in os.listdir(res):
        if os.path.isdir(os.path.join(res, folder)):
            os.makedirs(os.path.join(src, folder))
            for name in os.listdir(os.path.join(res, folder)):
                shutil.copy(os.path.join(res, folder, name), os.path.join(src, folder, name.lower()))
    os.makedirs(gen)
    subprocess.run(['aapt', 'package', '-f', '-m', '-M', os.path.join(root, 'Properties', 'AndroidManifest.xml'),
                    '-S', src, '-I', '/usr/share/android-framework-res/framework-res.apk', '-J', gen], check=True)
    r_java = open(next(os.path.join(d, f) for d, _, fs in os.walk(gen) for f in fs if f == 'R.java')).read()

def ids(text, class_pattern, const_pattern):
    found = {}
    for block in re.split(class_pattern, text)[1:]:
        kind, body = block.split(None, 1) if ' ' in block else (block, '')
        for name, value in re.findall(const_pattern, body.split('}')[0]):
            found[(kind.lower(), name.lower())] = int(value, 16)
    return found

aapt = ids(r_java, r'public static final class ', r'int (\w+)=0x([0-9a-f]+);')
designer = ids(open(os.path.join(res, 'Resource.designer.cs')).read(), r'public partial class ', r'const int (\w+) = 0x([0-9a-f]+);')
if aapt != designer:
    print('Resource.designer.cs does not match aapt:', sorted(set(aapt.items()) ^ set(designer.items())))
    sys.exit(1)
print(f'resources: {len(aapt)} ids match aapt')
