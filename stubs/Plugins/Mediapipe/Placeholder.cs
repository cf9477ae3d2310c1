// Stand-in placeholder of the Mediapipe plugin; its types land with their issue.
