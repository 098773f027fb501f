#!/usr/bin/env python3
# Makes Resource.designer.cs (namespace ruff.Droid) with aapt's ids, as Xamarin.Android does:
# resource files are copied with lower-cased names for aapt, and their names get their case back.
import os, re, shutil, subprocess, sys, tempfile

here = os.path.dirname(os.path.abspath(__file__))
manifest = os.path.join(here, '..', 'Properties', 'AndroidManifest.xml')
framework = '/usr/share/android-framework-res/framework-res.apk'
kinds = {'attr': 'Attribute', 'anim': 'Animation', 'bool': 'Boolean', 'dimen': 'Dimension'}
ref = re.compile(r'@\+?(anim|drawable|font|layout|menu|mipmap|raw|xml)/\w+')

tmp = tempfile.mkdtemp()
try:
    names = {}
    for d in sorted(os.listdir(here)):
        if not os.path.isdir(os.path.join(here, d)):
            continue
        os.makedirs(os.path.join(tmp, 'res', d))
        for f in os.listdir(os.path.join(here, d)):
            src, dst = os.path.join(here, d, f), os.path.join(tmp, 'res', d, f.lower())
            if not d.startswith('values'):
                names[(d.split('-')[0], f.split('.')[0].lower())] = f.split('.')[0]
            if f.endswith('.xml'):
                with open(src, encoding='utf-8') as i, open(dst, 'w', encoding='utf-8') as o:
                    o.write(ref.sub(lambda m: m.group(0).lower(), i.read()))
            else:
                shutil.copy(src, dst)
    os.makedirs(os.path.join(tmp, 'gen'))
    r = subprocess.run(['aapt', 'package', '-m', '-J', os.path.join(tmp, 'gen'), '-M', manifest,
                        '-S', os.path.join(tmp, 'res'), '-I', framework], capture_output=True, text=True)
    if r.returncode != 0:
        sys.exit('aapt failed:\n' + r.stdout + r.stderr)
    java = next(open(os.path.join(p, 'R.java'), encoding='utf-8').read()
                for p, _, fs in os.walk(os.path.join(tmp, 'gen')) if 'R.java' in fs)
finally:
    shutil.rmtree(tmp)

out = ['// Generated at build by Resources/make_resource.py from aapt\'s R.java.', 'namespace ruff.Droid', '{',
       '\tpublic partial class Resource', '\t{']
for kind, body in re.findall(r'public static final class (\w+) \{(.*?)\n    \}', java, re.S):
    out += ['\t\tpublic partial class %s' % kinds.get(kind, kind.capitalize()), '\t\t{']
    out += ['\t\t\tpublic const int %s = %s;' % (names.get((kind, n), n), v)
            for n, v in re.findall(r'public static final int (\w+)=(0x[0-9a-f]+);', body)]
    out += ['\t\t}']
out += ['\t}', '}', '']
with open(os.path.join(here, 'Resource.designer.cs'), 'w', encoding='utf-8') as f:
    f.write('\n'.join(out))
