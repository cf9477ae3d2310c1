// Stand-in placeholder of the WhiteCat.Tween plugin; its types land with their issue.
