// Stands in for the skin assembly D9.Skin. The page framework's resource handler loads it by name and
// serves "R.axd?D9.Skin/<path>" from its embedded resource "D9.Skin/<path>". The skin files are not in
// the code: it holds the style sheets that pages name (skin3/ui.css for the login and main pages,
// default/newskin.css for the main page), with no rules of their own.
