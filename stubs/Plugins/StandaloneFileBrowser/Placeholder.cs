// Stand-in placeholder of the StandaloneFileBrowser plugin; its types land with their issue.
