// Stands in for the skin assembly D9.Skin. The page framework's resource handler loads it by name and
// serves "R.axd?D9.Skin/<path>" from its embedded resource "D9.Skin/<path>" (e.g. skin3/ui.css, the
// login page's style sheet). The skin files are not in the code: the assembly holds no resource, and
// such a request answers 404.
