// Stand-in placeholder of the AVPro plugin; its types land with their issue.
