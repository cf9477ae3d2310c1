// Stand-in placeholder of the HighlightsFX plugin; its types land with their issue.
